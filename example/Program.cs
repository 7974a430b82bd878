// The start: does Unity's part for the scripts in src/, on the stand-ins of stubs/. Demo builds
// the scene in code; each line of standard input is fed to the controller's stand-in for its
// frames, and the state that the screen would show is printed after it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rewired;
using UnityEngine;

Demo demo = new Demo();
for (string line; (line = Console.ReadLine()) != null;)
    Console.WriteLine(demo.Run(line));

public class Demo
{
    public readonly PlayerScript player;
    public readonly CameraScript cam;
    public readonly SpriteController sprites;
    public readonly BillboardScript billboard;
    public readonly MenuTransition menu;
    public readonly GameObject reticle, lampLight;
    public readonly Transform doorPivot;
    public readonly IOComponent switchNode, button, lamp, door, redNode;

    public Demo()
    {
        Engine.NewScene();

        GameObject p = Make("Player", new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        p.tag = "Player";
        p.AddComponent<Rigidbody>();
        player = p.AddComponent<PlayerScript>();
        player.active = false;
        player.playerSpeed = 5;
        player.rotSpeed = 90;
        Transform head = Make("Head", new Vector3(0, 1.6f, 0), parent: p).transform;
        Transform target = Make("Target", new Vector3(0, 1.5f, 0), parent: p).transform;
        Transform waist = Make("Waist", new Vector3(0, 0.8f, 0), parent: p).transform;
        GameObject plane = Make("SpritePlane", new Vector3(0, 1, 0), parent: p);
        plane.AddComponent<SpriteRenderer>();
        sprites = p.AddComponent<SpriteController>();
        sprites.player = player;
        sprites.animator = plane.AddComponent<Animator>();
        for (int i = 0; i < 8; i++) sprites.spriteSheets.Add(new Sprite { name = "sheet " + i });
        billboard = plane.AddComponent<BillboardScript>();

        GameObject c = Make("Main Camera", new Vector3(0, 2.5f, -5));
        cam = c.AddComponent<CameraScript>();
        cam.cam = c.AddComponent<Camera>();
        cam.player = player;
        (cam.headPoint, cam.targetPoint, cam.waistPoint) = (head, target, waist);
        billboard.billboardCamera = c.transform;
        player.cam = cam;
        player.spritePlane = plane;
        reticle = player.crosslinkReticle = Make("Reticle", Vector3.zero);
        reticle.SetActive(false);

        menu = Make("Menu", new Vector3(0, 2.5f, -3)).AddComponent<MenuTransition>();
        menu.player = player;
        menu.endPos = new Vector3(0, 6.5f, -3);

        Make("Wall", new Vector3(-3, 2, 0), new Vector3(0.5f, 4, 4)).layer = 9;

        switchNode = Node<IOComponent>("Switch", -6, IOComponent.IO.Output);
        switchNode.useTrigger = true;
        switchNode.triggerVolume = Volume("Pad", new Vector3(0, 0.5f, 5));
        button = Node<IOComponent>("Button", -3, IOComponent.IO.Output);
        (button.useTrigger, button.isButton) = (true, true);
        button.triggerVolume = Volume("ButtonZone", new Vector3(0, 0.5f, -4));
        lamp = Node<LightIO>("Lamp", 0, IOComponent.IO.All);
        lampLight = ((LightIO)lamp).interactable = Make("Light", new Vector3(0, 4, 6));
        door = Node<DoorIO>("Door", 3, IOComponent.IO.Input);
        doorPivot = ((DoorIO)door).rotatePivot = Make("DoorPivot", new Vector3(3, 1.5f, 7)).transform;
        redNode = Node<IOComponent>("RedNode", 6, IOComponent.IO.Input);
        redNode.circuit = IOComponent.WireCircuit.Red;

        (switchNode.sendCurrent, lamp.receivedCurrent) = (lamp, switchNode);
        (lamp.sendCurrent, door.receivedCurrent) = (door, lamp);
    }

    static GameObject Make(string name, Vector3 at, Vector3? box = null, GameObject parent = null)
    {
        GameObject o = new GameObject(name);
        o.transform.position = at;
        if (parent) o.transform.parent = parent.transform;
        if (box.HasValue) o.AddComponent<Collider>().size = box.Value;
        return o;
    }

    static T Node<T>(string name, float x, IOComponent.IO io) where T : IOComponent, new()
    {
        GameObject o = Make(name, new Vector3(x, 1.5f, 6), new Vector3(1, 3, 1));
        (o.tag, o.layer) = ("IOobject", 11);
        o.AddComponent<LineRenderer>();
        T node = o.AddComponent<T>();
        node.io = io;
        return node;
    }

    static TriggerVolume Volume(string name, Vector3 at)
    {
        GameObject o = Make(name, at, new Vector3(2, 1, 2));
        o.GetComponent<Collider>().isTrigger = true;
        return o.AddComponent<TriggerVolume>();
    }

    /// <summary>Holds a line's actions, `[frames] Action[=value] ...`, for its frames, and returns the state.</summary>
    public string Run(string line)
    {
        List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        int frames = 1;
        if (words.Count > 0 && int.TryParse(words[0], out int n)) {
            frames = n;
            words.RemoveAt(0);
        }
        Dictionary<string, float> actions = new Dictionary<string, float>();
        foreach (string[] w in words.Select(w => w.Split('=')))
            actions[w[0]] = w.Length > 1 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 1;

        for (int i = 0; i < frames; i++) {
            ReInput.players.GetPlayer(0).SetActions(actions);
            Engine.Step();
        }
        return State();
    }

    string State()
    {
        Transform pt = player.transform, ct = cam.transform;
        string links = string.Join(", ", new[] { switchNode, button, lamp, door, redNode }.Select(n =>
            n.name + ">" + (n.sendCurrent ? n.sendCurrent.name : "-") + (n.lineRenderer.enabled ? " (cable)" : "")));
        return $"frame {Engine.frameCount}: player {pt.position} yaw {F(pt.eulerAngles.y)} facing {F(player.facingAngle)} active {player.active}\n"
            + $"  camera {cam.currentCameraState} {ct.position} rot {ct.eulerAngles} fov {F(cam.cam.fieldOfView)}\n"
            + $"  sprite {On(player.spritePlane.GetComponent<SpriteRenderer>().enabled)} sheet {sprites.spriteSheetNumber}, billboard yaw {F(billboard.transform.eulerAngles.y)}, menu {On(menu.gameObject.activeSelf)} {menu.transform.position}\n"
            + $"  links {links}; dragging {(player.currentlyInteracting ? player.currentIOInteracting.name : "-")}\n"
            + $"  door yaw {F(doorPivot.eulerAngles.y)}, light {On(lampLight.activeSelf)}, reticle {On(reticle.activeSelf)}";
    }

    static string F(float x) => x.ToString("F1", CultureInfo.InvariantCulture);
    static string On(bool b) => b ? "on" : "off";
}
