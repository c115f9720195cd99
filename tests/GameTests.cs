/*
 * Each test runs a scene through Program.Run with scripted console commands ("pad N ...", "wait",
 * "show", "space") and checks what was printed at each show. Some tests call PlayerMovement and
 * EventBus directly. Scene state lives in static engine code, so tests must run one after another.
 * Expected positions assume P1 starts at (-7.50, -4.20) and P2 at (7.50, -4.20), as the
 * round-reset test shows.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

//The stand-in engine is static: one test at a time, each on a freshly loaded scene
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    //Runs a scene as the start command does, and splits what it printed at each show
    private static string[] Play(string scene, params string[] commands)
    {
        // Everything printed while the scene runs, including log lines, goes into this writer.
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Commands are joined with newlines so the reader yields one command per line.
        Program.Run(scene, new StringReader(string.Join("\n", commands)));
        // Index 0 holds everything printed before the first "time " (BombsRunOutAfterFive counts
        // log lines there), so shows[k] is the k-th show onward.
        return output.ToString().Split("time ");
    }

    /// <summary>
    /// Flattens the sequence, e.g. Repeat(2, "a", "b") gives a, b, a, b.
    /// </summary>
    private static string[] Repeat(int times, params string[] commands) => Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();
    /// <summary>
    /// Counts occurrences by splitting, e.g. "xPxP" split on "P" gives three parts, so 2.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void TutorialShowsItsHintsSwitchesToPlatformerAndSpaceExits()
    {
        string[] shows = Play("tutorial", "show", "wait 6.1", "show", "wait 20", "show", "space");
        Assert.Contains("text: Use the left joystick to move!", shows[1]);
        Assert.Contains("text: Use the right joystick to aim and right bumper to shoot!", shows[2]);
        Assert.Contains("Player(Clone) (-7.50, -4.20)", shows[3]);
        // The "space" after the last show prints the scene change into the same segment, so it
        // ends that text.
        Assert.EndsWith("Loaded scene MainMenu\n", shows[3]);
        int bombsChanged = 0;
        // Once the tutorial has been left, a pickup for player 1 must raise no BombsChangedEvent.
        EventBus.Subscribe<BombsChangedEvent>(e => bombsChanged++);
        EventBus.Publish(new ItemPickedUpEvent(1, ItemType.Bombs));
        Assert.Equal(0, bombsChanged);
    }

    [Fact]
    public void FreeRoamMovesWithTheStickAndNoGravity()
    {
        Assert.Contains("Player(Clone) (-3.00, -4.00)", Play("tutorial", "pad 1 Movement 1 0", "wait 1", "show")[1]);
    }

    [Fact]
    public void PlatformerPlayerWalksToTheWallAndJumpsOnlyFromTheFloor()
    {
        // The second Jump is pressed while airborne; landing back at -4.20 shows it added no lift.
        string[] shows = Play("match", "pad 1 Movement -1 0", "wait 1", "show", "pad 1 Jump", "wait 0.2", "show", "pad 1 Jump", "wait 0.4", "show");
        Assert.Contains("Player(Clone) (-8.70, -4.20) P1", shows[1]);
        Assert.Contains("Player(Clone) (-8.70, -1.36) P1", shows[2]);
        Assert.Contains("Player(Clone) (-8.70, -4.20) P1", shows[3]);
    }

    [Fact]
    public void ReticleShowsTheRawAimHalfAUnitOutAndHidesOnANeutralStick()
    {
        // Raw aim (1, 0.3) normalized is about (0.958, 0.287); half of it added to (-7.50, -4.20)
        // gives (-7.02, -4.06). The snapped (0.92, 0.38) would give (-7.04, -4.01) instead.
        string[] shows = Play("match", "pad 1 Aim 1 0.3", "wait 0.1", "show", "pad 1 Aim 0 0", "wait 0.02", "show");
        Assert.Contains("Reticle (-7.02, -4.06)", shows[1]);
        Assert.DoesNotContain("Reticle (-7", shows[2]);
    }

    [Fact]
    public void AimSnapsToSixteenDirectionsButNotANeutralStick()
    {
        Vector2 snapped = PlayerMovement.RoundVectorToDirection(new Vector2(1, 0.3f));
        // (1, 0.3) points at about 16.7°, and the nearest multiple of 22.5° is 22.5°, whose cosine
        // and sine are 0.92 and 0.38.
        Assert.Equal("(0.92, 0.38)", snapped.ToString());
        // (-0.5, -0.6) points at about 230.2°, which rounds to 225°.
        Assert.Equal("(-0.71, -0.71)", PlayerMovement.RoundVectorToDirection(new Vector2(-0.5f, -0.6f)).ToString());
        Assert.True(PlayerMovement.RoundVectorToDirection(Vector2.zero) == Vector2.zero);
    }

    [Fact]
    public void ShotFliesAtTenAndExplodesOnAPlayerWithoutHarm()
    {
        string[] shows = Play("match", "wait 0.1", "pad 1 Aim 1 0", "pad 1 Shoot", "wait 0.5", "show", "wait 1", "show");
        Assert.Contains("Projectile(Clone) (-1.88, -4.20)", shows[1]);
        Assert.Contains("Explosion(Clone) (7.", shows[2]);
        Assert.DoesNotContain("Projectile", shows[2]);
        Assert.Contains("P2 hearts 3", shows[2]);
    }

    [Fact]
    public void ShotsWaitForTheCooldownAndIgnoreANeutralAim()
    {
        // The first press has a neutral aim and the immediate repeat falls inside the cooldown. So
        // exactly one of the two later presses, at 0.2 s and 0.32 s, may fire.
        string[] shows = Play("match", "pad 1 Shoot", "pad 1 Aim 1 0", "pad 1 Shoot", "pad 1 Shoot", "wait 0.2", "pad 1 Shoot", "wait 0.12", "pad 1 Shoot", "show");
        Assert.Equal(2, Count(shows[1], "Projectile"));
    }

    [Fact]
    public void WallBlastCostsPlayersWithinOneUnitAHeart()
    {
        // The first blast at the wall is more than a unit from P1 at -7.50. Walking left to the
        // wall brings P1 within range of the second.
        string[] shows = Play("match", "wait 0.1", "pad 1 Aim -1 0", "pad 1 Shoot", "wait 0.3", "show", "pad 1 Movement -1 0", "wait 0.5", "pad 1 Shoot", "wait 0.1", "show");
        Assert.Contains("Explosion(Clone) (-8.", shows[1]);
        Assert.Contains("text: P1 Health: 3", shows[1]);
        Assert.Contains("text: P1 Health: 2", shows[2]);
    }

    [Fact]
    public void BombLandsAsFarAsTheTriggerIsPressedAndCostsPlayersThereAHeart()
    {
        // A half-pressed trigger throws 3 units: -7.50 + 3 = -4.50.
        string[] shows = Play("match", "pad 1 Aim 1 0", "pad 1 ThrowBomb 0.5", "wait 0.5", "show", "wait 0.1", "pad 1 ThrowBomb 0", "wait 0.1", "show");
        Assert.Contains("text: x4", shows[1]);
        Assert.Contains("Explosion(Clone) (-4.50, -4.20)", shows[1]);
        Assert.Contains("text: P1 Health: 3", shows[1]);
        Assert.Contains("text: P1 Health: 2", shows[2]);
    }

    [Fact]
    public void BombsRunOutAfterFive()
    {
        // Six throws are made, but only five are logged and the counter stops at x0.
        string[] shows = Play("match", Repeat(6, "pad 1 Aim 1 0", "pad 1 ThrowBomb 0.5", "wait 0.6").Append("show").ToArray());
        Assert.Equal(5, Count(shows[0], "Using 3 as scaled Trigger Distance"));
        Assert.Contains("text: x0", shows[1]);
    }

    [Fact]
    public void BombsPickupAddsFiveBombs()
    {
        string[] shows = Play("match", "pad 1 Movement 1 0", "wait 0.5", "show");
        // 5 bombs at the start plus 5 from the pickup; the pickup object itself is gone.
        Assert.Contains("text: x10", shows[1]);
        Assert.DoesNotContain("Bombs (", shows[1]);
    }

    [Fact]
    public void RicochetShotBouncesOnceThenExplodesAtTheNextWall()
    {
        string[] shows = Play("match", "pad 1 Movement 1 0", "wait 1", "pad 1 Movement 0 0", "pad 1 Aim 1 1", "pad 1 Shoot", "wait 1.3", "show", "wait 0.3", "show");
        Assert.Contains("Projectile(Clone) (8.13, 3.60)", shows[1]);
        Assert.Contains("Explosion(Clone) (8.95, 2.75)", shows[2]);
        Assert.DoesNotContain("Projectile", shows[2]);
    }

    [Fact]
    public void DeathMachineRemovesTheShotCooldownForEightSeconds()
    {
        // With the pickup's effect active, two back-to-back shots both fire. Eight seconds later,
        // the second of two back-to-back shots is held back again.
        string[] shows = Play("match", "pad 2 Movement -1 0", "wait 1.2", "pad 2 Movement 0 0", "pad 2 Aim 0 1", "pad 2 Shoot", "pad 2 Shoot", "show", "wait 8", "pad 2 Shoot", "pad 2 Shoot", "show");
        Assert.Equal(2, Count(shows[1], "Projectile"));
        Assert.Equal(1, Count(shows[2], "Projectile"));
    }

    [Fact]
    public void DeathEndsTheRoundClearsShotsAndTheNextRoundStartsAfresh()
    {
        // P2 fires three downward shots into the floor beside itself; each blast costs P2 a heart,
        // so the third ends the round for P1.
        string[] shows = Play("match", "pad 1 Movement 1 0", "wait 0.5", "pad 1 Movement 0 0", "pad 1 Aim 1 0", "pad 1 Shoot", "pad 2 Aim 0 -1",
            "pad 2 Shoot", "wait 0.4", "pad 2 Shoot", "wait 0.4", "pad 2 Shoot", "wait 0.1", "show", "wait 3", "show");
        Assert.Contains("text: P1 Wins Round 1!", shows[1]);
        Assert.DoesNotContain("Projectile", shows[1]);
        // HUD lines print in this order: P1 rounds, P1 health, P2 rounds, P2 health, P1 bombs, P2
        // bombs.
        Assert.Contains("text: P1 Rounds: 1\ntext: P1 Health: 3\ntext: P2 Rounds: 0\ntext: P2 Health: 3\ntext: x5\ntext: x5", shows[2]);
        Assert.Contains("Player(Clone) (-7.50, -4.20) P1 hearts 3 bombs 5", shows[2]);
        Assert.Contains("Player(Clone) (7.50, -4.20) P2 hearts 3 bombs 5", shows[2]);
    }

    [Fact]
    public void ThirdRoundWinEndsTheMatchAndSpacePlaysAgain()
    {
        // The downward aim set once beforehand still holds in each round; the 3.5 s wait spans the
        // pause before the next round.
        string[] round = { "pad 2 Shoot", "wait 0.4", "pad 2 Shoot", "wait 0.4", "pad 2 Shoot", "wait 3.5" };
        string[] shows = Play("match", new[] { "pad 2 Aim 0 -1" }.Concat(Repeat(3, round)).Concat(new[] { "show", "space", "show" }).ToArray());
        Assert.Contains("text: P1 Wins! (3 - 0) Press Space to play again", shows[1]);
        Assert.DoesNotContain("Wins Round", shows[1]);
        Assert.Contains("P2 hearts 0", shows[1]);
        Assert.Contains("text: P1 Rounds: 0", shows[2]);
        Assert.DoesNotContain("Wins", shows[2]);
    }

    [Fact]
    public void HudFollowsHeartsAndBombsOfBothPlayers()
    {
        // P1 shooting at the floor costs P1 a heart, and P2's bomb lowers only the second bomb
        // counter.
        string[] shows = Play("match", "pad 2 Aim -1 0", "pad 2 ThrowBomb 1", "pad 1 Aim 0 -1", "pad 1 Shoot", "wait 0.2", "show");
        Assert.Contains("text: P1 Rounds: 0\ntext: P1 Health: 2\ntext: P2 Rounds: 0\ntext: P2 Health: 3\ntext: x5\ntext: x4", shows[1]);
    }

    [Fact]
    public void EventBusHandlerMayUnsubscribeWhileItsEventIsPublished()
    {
        int first = 0, second = 0;
        Subscription<string> subscription = null;
        // The lambda reads the captured variable when it runs, after Subscribe has returned and
        // assigned it. It removes itself during the first publish, while the other handler keeps
        // receiving both events.
        subscription = EventBus.Subscribe<string>(e => { first++; EventBus.Unsubscribe(subscription); });
        EventBus.Subscribe<string>(e => second++);
        EventBus.Publish("once");
        EventBus.Publish("twice");
        Assert.Equal(1, first);
        Assert.Equal(2, second);
    }
}
