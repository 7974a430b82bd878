using UnityEngine;
using Xunit;

/// <summary>One test a job, through the example's scene and its per-line step.</summary>
public class JobTests
{
    static Demo Started()
    {
        Demo d = new Demo();
        d.Run("AnyButton");
        return d;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    [Fact]
    public void Menu_slides_away_and_hands_over_to_the_player()
    {
        Demo d = new Demo();
        d.Run("30 MoveVertical=1");
        Near(new Vector3(0, 1, 0), d.player.transform.position);
        Assert.False(d.player.active);

        d.Run("AnyButton");
        Assert.True(d.player.active);
        d.Run("400");
        Assert.False(d.menu.gameObject.activeSelf);
        Near(d.menu.endPos, d.menu.transform.position);

        d.Run("AnyButton");
        Assert.False(d.menu.gameObject.activeSelf);
    }

    [Fact]
    public void Third_person_walks_along_the_facing_and_turns()
    {
        Demo d = Started();
        d.Run("60 MoveVertical=1");
        Assert.True(d.player.transform.position.z > 4);
        Assert.Equal(0, d.player.facingAngle, 2);

        d.Run("60 MoveHorizontal=1");
        Assert.Equal(90, d.player.transform.eulerAngles.y, 1);
        Assert.Equal(90, d.player.facingAngle, 3);

        float x = d.player.transform.position.x;
        d.Run("30 MoveVertical=-1");
        Assert.True(d.player.transform.position.x < x - 2);
        Assert.Equal(180, d.player.facingAngle, 3);

        // Speed is per second, not per frame, and walking keeps a fall's vertical velocity.
        Rigidbody rb = d.player.gameObject.GetComponent<Rigidbody>();
        rb.velocity = -Vector3.up;
        d.Run("MoveVertical=1");
        Near(d.player.transform.forward * d.player.playerSpeed - Vector3.up, rb.velocity, 0.001f);
    }

    [Fact]
    public void Sprite_sheet_follows_facing_and_billboard_turns_about_the_vertical()
    {
        Demo d = Started();
        d.Run("60 MoveHorizontal=-1 MoveVertical=1");
        Assert.Equal(7, d.sprites.spriteSheetNumber);

        Transform plane = d.billboard.transform;
        Vector3 fromCamera = Vector3.Scale(plane.position - d.cam.transform.position, new Vector3(1, 0, 1));
        Assert.Equal(0, plane.forward.y, 3);
        Assert.InRange(Vector3.Angle(fromCamera, plane.forward), 0, 1);
    }

    [Fact]
    public void Third_person_camera_settles_orbits_resets_and_keeps_off_the_wall()
    {
        Demo d = Started();
        Transform pivot = d.cam.targetPoint;
        d.Run("216 CameraMoveHorizontal=-1");
        d.Run("900");
        Near(pivot.position - pivot.forward * 5 + pivot.up, d.cam.transform.position);
        Near(new Vector3(5, 2.5f, 0), d.cam.transform.position);

        d.Run("CamReset");
        d.Run("900");
        Near(new Vector3(0, 2.5f, -5), d.cam.transform.position);

        d.Run("216 CameraMoveHorizontal=1");
        d.Run("900");
        Near(new Vector3(-2.75f, 2.5f, 0), d.cam.transform.position);
    }

    [Fact]
    public void Crosslink_toggles_first_person_and_back()
    {
        Demo d = Started();
        d.Run("ToggleCrosslink");
        d.Run("300");
        Assert.Equal(CameraScript.CameraStates.FirstPerson, d.cam.currentCameraState);
        Assert.False(d.player.spritePlane.GetComponent<SpriteRenderer>().enabled);
        Assert.True(d.reticle.activeSelf);
        Assert.True(d.switchNode.lineRenderer.enabled && d.lamp.lineRenderer.enabled);
        Assert.False(d.button.lineRenderer.enabled);
        Assert.Equal(90, d.cam.cam.fieldOfView, 1);

        d.Run("ToggleCrosslink");
        d.Run("300");
        Assert.Equal(CameraScript.CameraStates.ThirdPerson, d.cam.currentCameraState);
        Assert.True(d.player.spritePlane.GetComponent<SpriteRenderer>().enabled);
        Assert.False(d.reticle.activeSelf || d.switchNode.lineRenderer.enabled);
        Assert.Equal(60, d.cam.cam.fieldOfView, 1);
    }

    [Fact]
    public void First_person_sticks_turn_the_camera_not_the_player()
    {
        Demo d = Started();
        d.Run("ToggleCrosslink");
        Vector3 look = d.cam.transform.eulerAngles;
        d.Run("30 MoveHorizontal=1 MoveVertical=1");
        Assert.Equal(look.y + 25, d.cam.transform.eulerAngles.y, 1);
        Assert.Equal(look.x + 335, d.cam.transform.eulerAngles.x, 1);
        Near(new Vector3(0, 1, 0), d.player.transform.position, 0.001f);
        Assert.Equal(0, d.player.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void Wiring_links_matching_nodes_and_a_miss_keeps_the_drag()
    {
        Demo d = Started();
        d.Run("ToggleCrosslink");
        d.Run("600");
        d.Run("12 MoveVertical=1");
        d.Run("32 MoveHorizontal=-1");
        d.Run("Interact");
        Assert.Same(d.button, d.player.currentIOInteracting);
        d.Run("64 MoveHorizontal=1 Interact");
        d.Run("");
        Assert.Same(d.door, d.button.sendCurrent);
        Assert.False(d.player.currentlyInteracting);

        // Wired from the input end, the sender's cable shows.
        d.Run("Interact");
        d.Run("64 MoveHorizontal=-1 Interact");
        d.Run("");
        Assert.Same(d.door, d.button.sendCurrent);
        Assert.True(d.button.lineRenderer.enabled);
        d.Run("64 MoveHorizontal=1");

        d.Run("Interact");
        d.Run("22 MoveHorizontal=1 Interact");
        d.Run("");
        Assert.Null(d.redNode.receivedCurrent);
        Assert.Same(d.button, d.door.receivedCurrent);

        d.Run("Interact");
        d.Run("60 MoveVertical=1 Interact");
        d.Run("");
        Assert.Same(d.redNode, d.player.currentIOInteracting);
        Assert.True(d.player.currentlyInteracting);
    }

    [Fact]
    public void Walking_onto_the_pad_runs_the_chain_and_the_next_entry_turns_it_back()
    {
        Demo d = Started();
        d.Run("60 MoveVertical=1");
        Assert.Equal(270, d.doorPivot.eulerAngles.y, 1);
        Assert.False(d.lampLight.activeSelf);

        d.Run("60 MoveVertical=-1");
        d.Run("60 MoveVertical=1");
        Assert.Equal(0, Vector3.Angle(Vector3.forward, d.doorPivot.forward), 2);
        Assert.True(d.lampLight.activeSelf);
    }

    [Fact]
    public void Button_signals_on_interact_in_third_person_only()
    {
        Demo d = Started();
        d.button.ConnectIO(d.door);
        d.Run("40 MoveVertical=-1");
        d.Run("Interact");
        Assert.Equal(270, d.doorPivot.eulerAngles.y, 1);

        d.Run("ToggleCrosslink");
        d.Run("Interact");
        Assert.Equal(270, d.doorPivot.eulerAngles.y, 1);
    }

    [Fact]
    public void Stick_pushed_right_under_a_forward_camera_turns_right_at_full_speed()
    {
        Demo d = Started();
        d.Run("Horizontal=1");
        float direction = 0, speed = 0;
        d.player.StickToWorldSpace(d.player.transform, d.cam.transform, ref direction, ref speed);
        Assert.Equal(1, speed, 3);
        Assert.Equal(0.5f * d.player.rotSpeed * Time.deltaTime, direction, 3);
    }
}
