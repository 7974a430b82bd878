using UnityEngine;
using Xunit;
using IO = IOComponent.IO;

// The scripts share the stand-in's static scene and input: one test at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    static T Node<T>(string name, IO io) where T : IOComponent, new()
    {
        GameObject o = new GameObject(name);
        o.AddComponent<LineRenderer>();
        T node = o.AddComponent<T>();
        node.io = io;
        return node;
    }

    [Theory]
    [InlineData(IO.Input, IO.Input, 0)]
    [InlineData(IO.Input, IO.Output, -1)]
    [InlineData(IO.Input, IO.All, -1)]
    [InlineData(IO.Output, IO.Input, 1)]
    [InlineData(IO.Output, IO.Output, 0)]
    [InlineData(IO.Output, IO.All, 1)]
    [InlineData(IO.All, IO.Input, 1)]
    [InlineData(IO.All, IO.All, 1)]
    [InlineData(IO.All, IO.Output, -1)]
    public void ConnectIO_links_by_direction(IO from, IO to, int sends)
    {
        Engine.NewScene();
        IOComponent a = Node<IOComponent>("A", from), b = Node<IOComponent>("B", to);
        Engine.Step();
        a.ConnectIO(b);
        Assert.Same(sends == 1 ? b : null, a.sendCurrent);
        Assert.Same(sends == 1 ? a : null, b.receivedCurrent);
        Assert.Same(sends == -1 ? a : null, b.sendCurrent);
        Assert.Same(sends == -1 ? b : null, a.receivedCurrent);
    }

    [Fact]
    public void ConnectIO_needs_one_colour_and_relinking_clears_the_old_partners()
    {
        Engine.NewScene();
        IOComponent a = Node<IOComponent>("A", IO.Output), b = Node<IOComponent>("B", IO.Input);
        IOComponent c = Node<IOComponent>("C", IO.Output), d = Node<IOComponent>("D", IO.Input);
        IOComponent red = Node<IOComponent>("Red", IO.Input);
        red.circuit = IOComponent.WireCircuit.Red;
        Engine.Step();

        a.ConnectIO(red);
        Assert.Null(a.sendCurrent);
        Assert.Null(red.receivedCurrent);

        a.ConnectIO(b);
        c.ConnectIO(b);
        Assert.Same(c, b.receivedCurrent);
        Assert.Null(a.sendCurrent);

        c.ConnectIO(d);
        Assert.Same(d, c.sendCurrent);
        Assert.Null(b.receivedCurrent);

        d.ConnectIO(a);
        Assert.Same(a, d.receivedCurrent);
        Assert.Same(d, a.sendCurrent);
        Assert.Null(c.sendCurrent);
    }

    [Fact]
    public void Signals_activate_inputs_pass_through_outputs_and_do_both_on_all()
    {
        Engine.NewScene();
        DoorIO source = Node<DoorIO>("Source", IO.Output), door = Node<DoorIO>("Door", IO.Input);
        LightIO light = Node<LightIO>("Light", IO.All);
        source.rotatePivot = new GameObject("SourcePivot").transform;
        door.rotatePivot = new GameObject("DoorPivot").transform;
        light.interactable = new GameObject("Bulb");
        Engine.Step();
        source.ConnectIO(light);
        light.ConnectIO(door);

        source.ReceivedSignal();
        Assert.Equal(0, Vector3.Angle(Vector3.forward, source.rotatePivot.forward), 2);
        Assert.False(light.interactable.activeSelf);
        Assert.Equal(0, Vector3.Angle(Vector3.left, door.rotatePivot.forward), 2);

        source.ReceivedSignal();
        Assert.True(light.interactable.activeSelf);
        Assert.Equal(0, Vector3.Angle(Vector3.forward, door.rotatePivot.forward), 2);
    }

    [Fact]
    public void Sprite_sheet_follows_the_angle_wraps_near_360_and_keeps_on_a_boundary()
    {
        Demo d = new Demo();
        foreach ((float angle, int sheet) in new[] { (100f, 2), (350f, 0), (67.5f, 0) }) {
            d.player.facingAngle = angle;
            d.Run("");
            Assert.Equal(sheet, d.sprites.spriteSheetNumber);
            Assert.Equal(sheet, d.sprites.animator.GetFloat("SheetIndex"));
        }
    }

    [Fact]
    public void Trigger_volumes_count_only_the_player_and_a_button_waits_for_interact()
    {
        Demo d = new Demo();
        d.Run("");
        d.button.ConnectIO(d.door);
        GameObject crate = new GameObject("Crate");
        crate.AddComponent<Collider>();
        crate.AddComponent<Rigidbody>();
        crate.transform.position = d.switchNode.triggerVolume.transform.position;
        d.player.transform.position = d.button.triggerVolume.transform.position;
        d.Run("5");
        Assert.True(d.lampLight.activeSelf);
        Assert.Equal(0, d.doorPivot.eulerAngles.y, 2);
    }
}
