// The rules a run rests on: the scenario strings and the tile pool, checkIds and the destroyer, the hazards,
// the touch gestures and the revive branches.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Checks the rules of a run against the live game: each test restarts it through Play.Returning or
/// Play.RunOver (a fresh PlayerPrefs file), then moves it on by frames, taps, presses and touches.
/// Results are read back from the shared singletons Scenario.obj, Game.obj, Hero.obj and
/// TileDestroyer.obj, and from sound plays counted by Played. Since all tests share these
/// singletons and one engine, they run one at a time, as the assembly attribute sets.
/// </summary>
public class RunRules
{
    /// <summary>
    /// Reads the pieces of one line in beforeCornerList order, skipping inactive ones, so a line
    /// whose pieces went back to the pool reads as empty.
    /// </summary>
    static List<Tile> Line(int lineId) => Scenario.obj.beforeCornerList.Select(t => t.GetComponent<Tile>()).Where(t => t.lineId == lineId && t.gameObject.activeSelf).ToList();

    [Fact]
    public void ScenarioStringsPlaceEachPieceAndNumberOnlyTheGround()
    {
        Returning();
        Wait(1);
        int first = Game.obj.tileNum, line = Scenario.obj.curID;
        // Numbers are taken relative to tileNum before the build: coin, enemy, trap and hole reuse
        // the number of the tile listed just before them, while damage and the bottom/top and
        // bottom/stairs pairs hold a number with no plain tile.
        Scenario.obj.buildScenario("-c-e-t-#- -^-/-");
        var pieces = Line(line).Select(t => t.type + " " + (t.number - first)).ToArray();
        Assert.Equal(new[] { "tile 1", "tile 2", "coin 2", "tile 3", "tile 4", "enemy 4", "tile 5", "tile 6", "trap 6", "tile 7",
            "damage 8", "tile 9", "hole 9", "tile 10", "bottom 11", "top 11", "tile 12", "bottom 13", "stairs 13", "tile 14" }, pieces);
        List<Tile> tiles = Line(line);
        float step = tiles[1].transform.localPosition.x - tiles[0].transform.localPosition.x;
        Assert.Equal(0.559f, step, 3);
        // Index 12 is hole 9 and 13 is tile 10: after a hole the gap is 0.759, 0.2 wider than the
        // 0.559 step.
        Assert.Equal(0.759f, tiles[13].transform.localPosition.x - tiles[12].transform.localPosition.x, 3);
        // Index 14 is bottom 11 and 15 is top 11, so a top sits one level, 0.4192, above its
        // bottom.
        Assert.Equal(0.4192f, tiles[15].transform.localPosition.y - tiles[14].transform.localPosition.y, 3);
        // Tile 14 (index 19) lies 0.4192 below tile 12 (index 16), so the ground after the stairs
        // is one level down.
        Assert.Equal(-0.4192f, tiles[19].transform.localPosition.y - tiles[16].transform.localPosition.y, 3);

        StartRun();
        line = Scenario.obj.curID;
        // Each build ends its line in a corner and the next build lands on line + 1; here "--" got
        // an inverse corner and "-x" a non-inverse one.
        Scenario.obj.buildScenario("--");
        List<Tile> turned = Line(line);
        Assert.Equal(Tile.Type.corner, turned.Last().type);
        Assert.True(turned.Last().isInverse);
        Scenario.obj.buildScenario("-x");
        Assert.Equal(new[] { Tile.Type.tile, Tile.Type.corner }, Line(line + 1).Select(t => t.type).ToArray());
        Assert.False(Line(line + 1).Last().isInverse);
    }

    [Fact]
    public void ThePoolLendsInactivePiecesOfTheRightSideUntilItRunsOut()
    {
        Returning();
        Wait(1);
        Transform corner = Scenario.obj.getPooledTile(Tile.Type.corner, true);
        Assert.False(corner.gameObject.activeSelf);
        Assert.True(corner.GetComponent<Tile>().isInverse);
        int line = Scenario.obj.curID;
        // Eight damage marks place only six pieces: the pool holds six, the rest get nothing, and
        // a seventh request returns null.
        Scenario.obj.buildScenario(new string('#', 8));
        Assert.Equal(6, Line(line).Count);
        Assert.Null(Scenario.obj.getPooledTile(Tile.Type.damage, false));
        // Removing the line deactivates its pieces, which makes them lendable again.
        Scenario.obj.removeTilesByLineID(line);
        Assert.Empty(Line(line));
        Assert.NotNull(Scenario.obj.getPooledTile(Tile.Type.damage, false));
    }

    [Fact]
    public void CheckIdsBuildsOnceALineAndSpeedsUpOnlyInARun()
    {
        Returning();
        Wait(1);
        int looking = Game.obj.lookingID, built = Scenario.obj.curID;
        float speed = Hero.obj.speed, destroy = TileDestroyer.obj.destroyTime;
        // An id other than lookingID changes nothing; lookingID moves both ids on by one and
        // clears the line two behind.
        Game.obj.checkIds(looking - 1);
        Assert.Equal(built, Scenario.obj.curID);
        Game.obj.checkIds(looking);
        Assert.Equal(looking + 1, Game.obj.lookingID);
        Assert.Equal(built + 1, Scenario.obj.curID);
        Assert.Empty(Line(looking - 2));
        Assert.Equal(speed, Hero.obj.speed);
        Assert.Equal(destroy, TileDestroyer.obj.destroyTime);

        StartRun();
        speed = Hero.obj.speed;
        Game.obj.checkIds(Game.obj.lookingID);
        // Only during a run does each new line add 0.33 to the speed and take 0.01 off
        // destroyTime.
        Assert.Equal(speed + 0.33f, Hero.obj.speed, 3);
        Assert.Equal(destroy - 0.01f, TileDestroyer.obj.destroyTime, 3);
    }

    [Fact]
    public void TheCameraEasesIntoItsOffsetStepByStep()
    {
        Returning();
        StartRun();
        var offsets = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            float x = (float)System.Math.Round(CameraBhvr.obj.transform.localPosition.x - Hero.obj.transform.localPosition.x, 2);
            // Keeps each distinct camera-minus-hero x offset, rounded to 2 places; five equal 0.31
            // steps reach -1.55, and a leading 0 is dropped in case the camera starts on the hero.
            if (offsets.Count == 0 || offsets.Last() != x) offsets.Add(x);
        }
        Assert.Equal(new[] { -0.31f, -0.62f, -0.93f, -1.24f, -1.55f }, offsets.Skip(offsets[0] == 0 ? 1 : 0).ToArray());
    }

    [Fact]
    public void TheDestroyerKeepsBehindTheHeroThenDropsTilesByNumberUnlessPaused()
    {
        Returning();
        Wait(2);
        // Before a run the destroyer sits five tiles behind the hero.
        Assert.Equal(Hero.obj.stepTile - 5, TileDestroyer.obj.curDestroyNum);
        StartRun();
        int number = TileDestroyer.obj.curDestroyNum;
        Wait(1.1f);
        Assert.Equal(number + 1, TileDestroyer.obj.curDestroyNum);
        // Tiles of the dropped number stay active objects but have isActive cleared.
        Assert.All(Scenario.obj.tilesList.Select(t => t.GetComponent<Tile>()).Where(t => t.gameObject.activeSelf && t.number == number), t => Assert.False(t.isActive));
        Press("Game", "pauseGame");
        Assert.True(Shown("BackPause"));
        Wait(1.5f);
        Assert.Equal(number + 1, TileDestroyer.obj.curDestroyNum);
        // While paused the destroyer number holds and the hero has no x velocity; escape closes
        // the pause and it resumes.
        Assert.Equal(Vector2.zero.x, Hero.obj.GetComponent<Rigidbody2D>().velocity.x);
        Do("key escape");
        Assert.False(Shown("BackPause"));
        Wait(1.1f);
        Assert.Equal(number + 2, TileDestroyer.obj.curDestroyNum);
    }

    /// <summary>
    /// One jump or corner-change sound per gesture that acted.
    /// </summary>
    static int Actions() => Played("jump") + Played("cornerChange");

    [Fact]
    public void TapHoldSwipeAndTwoFingersEachActOnce()
    {
        RunOver("----");
        Wait(0.5f);
        foreach (string gesture in new[] { "tap", "hold", "swipe", "two" })
        {
            // A jump lands some six tiles on: act where the next corner is further.
            RunTurning(5, () => Hero.obj.isGrounded && Hero.obj.canJump && Scenario.obj.tilesList.Select(t => t.GetComponent<Tile>())
                .Where(t => t.gameObject.activeSelf && t.type == Tile.Type.corner && t.number > Hero.obj.stepTile).Select(t => t.number).DefaultIfEmpty(int.MaxValue).Min() > Hero.obj.stepTile + 8);
            int before = Actions();
            if (gesture == "two")
            {
                // Both fingers begin in one frame and end in the next, which must count as a
                // single action.
                Engine.Touch(TouchPhase.Began, Vector2.zero);
                Engine.Touch(TouchPhase.Began, new Vector2(1, 1));
                Engine.Frame();
                Engine.Touch(TouchPhase.Ended, Vector2.zero);
                Engine.Touch(TouchPhase.Ended, new Vector2(1, 1));
                Engine.Frame();
            }
            else Do(gesture);
            Assert.True(before + 1 == Actions(), gesture + " acted " + (Actions() - before) + " times");
            Wait(1);
        }
    }

    [Fact]
    public void DamageTilesTrapsAndEnemiesHurtAndLetRevive()
    {
        foreach (string piece in new[] { "#", "t", "e" })
        {
            RunOver("---" + piece + "---");
            RunTurning(10);
            Assert.False(Hero.obj.isAlive);
            Assert.True(Hero.obj.allowRevive, piece);
            Until(() => Shown("RevivePopUp"), 2, "the revive offer");
        }
    }

    [Fact]
    public void APunchClearsTheEnemyAheadAndCoinsArePickedUpDoubledWhenBought()
    {
        RunOver("--e--c--");
        // Taps at corners and when an enemy is ahead, for at most 600 frames, stopping at the
        // first coin.
        for (int i = 0; i < 600 && Hero.obj.isAlive && Game.obj.coins == 0; i++)
        {
            if (Scenario.obj.isCorner || Hero.obj.enemyAhead) Do("tap");
            Engine.Frame();
        }
        Assert.True(Hero.obj.isAlive);
        Assert.Equal(1, Game.obj.coins);
        Assert.True(Played("hitEnemy") > 0);

        RunOver("-c-", ("DOUBLE_COINS", 1), ("TOTAL_COINS", 10));
        RunTurning(10, () => Game.obj.coins > 0);
        Wait(0.1f);
        // Ten saved coins plus one coin doubled to 2 shows "12".
        Assert.Equal("12", Text("CoinsText"));
    }

    [Fact]
    public void AHoleKillsWithoutRevive()
    {
        // The gap in the line is a hole.
        RunOver("-- --");
        RunTurning(10);
        Until(() => Shown("ResultScreenCanvas"), 3, "the results");
        Assert.False(Hero.obj.allowRevive);
    }

    [Fact]
    public void ASecondDeathAFailedVideoOrTheCountdownEndTheRun()
    {
        Returning();
        StartRun();
        Until(() => Shown("RevivePopUp"), 15, "the revive offer");
        // After one revive, a second death goes straight to results with no offer.
        Press("Game", "AceptRevive");
        Do("tap");
        Until(() => !Hero.obj.isAlive, 15, "a second death");
        Until(() => Shown("ResultScreenCanvas"), 3, "the results");
        Assert.False(Shown("RevivePopUp"));

        Returning();
        StartRun();
        Until(() => Shown("RevivePopUp"), 15, "the revive offer");
        // An unknown placementId makes the revive video fail at once, ending the run.
        Game.obj.placementId = "unknown";
        Press("Game", "AceptRevive");
        Assert.False(Hero.obj.isAlive);
        Until(() => Shown("ResultScreenCanvas"), 3, "the results");

        Returning();
        StartRun();
        Until(() => Shown("RevivePopUp"), 15, "the revive offer");
        // Left unanswered for 6.1 s, the offer closes by itself.
        Wait(6.1f);
        Assert.False(Shown("RevivePopUp"));
        Until(() => Shown("ResultScreenCanvas"), 3, "the results");
    }
}
