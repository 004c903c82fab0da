/*
 * Exercises the Digger game model through EngineHarness with no graphics: digging, emerald runs,
 * falling and broken gold, shooting, bonus mode, enemies leaving the nest, deaths and continuing,
 * game over with the best results, extra lives, and store strings. Time passes only in Run's 50 ms
 * steps, so each wait is chosen to fall before or after the step or delay under test. Most levels
 * use Quiet, meaning no enemies and no reload time, and put a lone emerald at row 1, column 15 so
 * that collecting the others does not end the level. Slow stretches the hobbin and nobbin
 * transform times to ten minutes so an enemy keeps its mode during a test.
 */
using System.Linq;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesBaseModel;
using Xunit;

namespace Digger.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Zero enemies and a reload time of zero, so shooting and digging are tested without
        /// interference.
        /// </summary>
        private const string Quiet = EngineHarness.NoEnemies + " FireballReloadTime=\"00:00:00\"";

        [Fact]
        public void DiggerMovesCellByCellAndDigsEarthFromTheSideItCameFrom()
        {
            // The digger starts at row 5, column 1, with earth at columns 2 and 3 of that row.
            var game = new EngineHarness(Quiet, "..............E", "", "", "", "D##");
            var earth = game.At<Earth>(5, 2);

            // After 500 ms of moving right the digger is still on its own cell but has begun
            // digging the earth from its left side.
            game.Run(500, PlayerAction.MoveRight);

            Assert.Equal(new Coordinates(5, 1), game.Digger.Cell);
            Assert.Equal(EarthState.EmptyLeft, earth.State);

            // After 600 ms more the digger has entered the earth's cell, and the fully dug earth
            // has been removed from the model.
            game.Run(600, PlayerAction.MoveRight);

            Assert.Equal(new Coordinates(5, 2), game.Digger.Cell);
            Assert.DoesNotContain(earth, game.Model.AllObjects);
        }

        [Fact]
        public void EmeraldsScoreAndTheEighthInARowScoresMoreAndTheLastCompletesTheLevel()
        {
            // Level 1 has eight emeralds in a row at columns 2 to 9; level 2 has one emerald, so
            // it still has emeralds once it starts.
            var game = new EngineHarness(new[]
            {
                EngineHarness.Level(Quiet, "", "", "", "", "DEEEEEEEE"),
                EngineHarness.Level(Quiet, "", "", "", "", "DE")
            });

            game.Run(7000, PlayerAction.MoveRight);
            // Seven steps of 25 points each; the eighth emerald has not yet been reached.
            Assert.Equal(7 * 25, game.Model.PretenderBar.Value);

            game.Run(1100, PlayerAction.MoveRight);
            game.Run(100);

            // The eighth emerald in an unbroken run scores 250 rather than 25; collecting it also
            // completes the level, and the lives rise from the starting 3 to 4.
            Assert.Equal(7 * 25 + 250, game.Model.PretenderBar.Value);
            Assert.Equal(1, game.LevelsCompleted);
            Assert.Equal(4, game.Model.AvailablePlayerObjects);

            game.StartNextLevel();

            Assert.Equal(2, game.Model.Level.Id);
            Assert.Equal(4, game.Model.AvailablePlayerObjects);
            // Score and lives carry over into level 2.
            Assert.Equal(7 * 25 + 250, game.Model.PretenderBar.Value);
            Assert.Single(game.Model.AllObjects.OfType<Emerald>());
        }

        [Fact]
        public void EmeraldRunIsBrokenByAStepWithoutEmerald()
        {
            // Seven emeralds, a gap at column 9, then two more: without an eighth in a row no 250
            // is awarded, so the total is nine times 25.
            var game = new EngineHarness(Quiet, "", "", "", "", "DEEEEEEE.EE");

            game.Run(10100, PlayerAction.MoveRight);

            Assert.Equal(9 * 25, game.Model.PretenderBar.Value);
        }

        [Fact]
        public void GoldWithNothingUnderFallsBreaksAfterALongFallAndIsCollectedForFiveHundred()
        {
            // Gold at row 2, column 5 has empty cells under it down to the earth at row 6, so it
            // falls three rows while the digger walks along row 5.
            var game = new EngineHarness(Quiet, "..............E", "....G", ".....", ".....", "D....", "#####");
            var gold = game.At<Gold>(2, 5);

            game.Run(3000, PlayerAction.MoveRight);

            // Gold that lands after a fall this long breaks and plays its GoldBroken effect.
            Assert.Equal(new Coordinates(5, 5), gold.Cell);
            Assert.True(gold.IsBroken);
            Assert.Contains("effect:GoldBroken", EngineHarness.AnimatorOf(gold).Calls);

            game.Run(1100, PlayerAction.MoveRight);

            // Walking onto the broken gold collects it for 500 points and removes it.
            Assert.Equal(500, game.Model.PretenderBar.Value);
            Assert.DoesNotContain(gold, game.Model.AllObjects);
        }

        [Fact]
        public void UndugGoldWaitsItsDelayThenFallsAndCrushesTheDiggerUnderIt()
        {
            // The gold rests on earth at rows 3 and 4 of column 5, and the digger walks along row
            // 3 into that earth, directly under the gold.
            var game = new EngineHarness(Quiet, "..............E", "....G", "D...#", "....#");
            var gold = game.At<Gold>(2, 5);

            game.Run(3100, PlayerAction.MoveRight);
            game.Run(1400);

            // Once the earth under it is dug, the gold still waits in place: 1400 ms after the
            // digger stops, it has not yet moved.
            Assert.Equal(new Coordinates(3, 5), game.Digger.Cell);
            Assert.Equal(new Coordinates(2, 5), gold.Cell);
            Assert.False(gold.IsMoving);

            game.Run(2500);

            // When it falls it breaks the digger; lives drop from 3 to 2 and the digger's animator
            // is asked for the death sound.
            Assert.True(game.Digger.IsBroken);
            Assert.Equal(2, game.Model.AvailablePlayerObjects);
            Assert.Contains("sound:DiggerDies", EngineHarness.AnimatorOf(game.Digger).Calls);
        }
    
        [Fact]
        public void BulletKillsANobbinForTwoHundredFifty()
        {
            var game = new EngineHarness(Quiet + Slow, "..............E", "", "", "", "D.........");
            // Moving for 1000 ms starts the digger along the tunnel facing right, toward the
            // Nobbin placed at column 9.
            game.Run(1000, PlayerAction.MoveRight);
            var enemy = game.Model.CreateEnemy(EneyMode.Nobbin, new Cylarel.FieldGamesBaseModel.Coordinates(5, 9), new RecordingAnimator());

            game.Send(PlayerAction.Fire);
            game.Run(3000);

            Assert.True(enemy.IsBroken);
            // The Nobbin hit by the bullet is worth 250 points, and the digger survives.
            Assert.Equal(250, game.Model.PretenderBar.Value);
            Assert.False(game.Digger.IsBroken);
            Assert.Contains("effect:DiggerFire", EngineHarness.AnimatorOf(game.Digger).Calls);
        }

        [Fact]
        public void DiggerShootsOnlyAfterItHasMovedAndReloaded()
        {
            // A 2 s reload is used here so that the timing of Shoot can be checked.
            var game = new EngineHarness(EngineHarness.NoEnemies + " FireballReloadTime=\"00:00:02\"", "..............E", "", "", "", "D.........");

            // Shoot returns false at the start and after 1000 ms of movement; after 2100 ms in
            // total it fires, and 50 ms later it refuses again because it has just fired.
            Assert.False(game.Digger.Shoot());
            game.Run(1000, PlayerAction.MoveRight);
            Assert.False(game.Digger.Shoot());
            game.Run(1100);
            Assert.True(game.Digger.Shoot());
            game.Run(50);
            Assert.False(game.Digger.Shoot());
        }

        [Fact]
        public void BonusModeLetsTheDiggerEatAHobbin()
        {
            var game = new EngineHarness(Quiet + Slow, "..............E", "", "", "", "D.........");
            // The bonus sits at column 2, in the digger's path along row 5.
            game.Model.CreateBonus(new Cylarel.FieldGamesBaseModel.Coordinates(5, 2), new RecordingAnimator());

            game.Run(1000, PlayerAction.MoveRight);
            Assert.True(game.Model.IsBonusMode);
            // Taking the bonus turns on bonus mode and adds 1000 points.
            Assert.Equal(1000, game.Model.PretenderBar.Value);

            var enemy = game.Model.CreateEnemy(EneyMode.Hobbin, new Cylarel.FieldGamesBaseModel.Coordinates(5, 4), new RecordingAnimator());
            game.Run(2000, PlayerAction.MoveRight);

            Assert.True(enemy.IsBroken);
            Assert.False(game.Digger.IsBroken);
            // In bonus mode the digger breaks the Hobbin instead of being broken by it, and the
            // score rises by a further 400.
            Assert.Equal(1400, game.Model.PretenderBar.Value);
        }

        [Fact]
        public void EnemyLeavesTheNestAfterTheFirstDelayAndFollowsTheTunnelToKillTheDigger()
        {
            // A single enemy; the level is solid earth apart from a tunnel down column 15 from the
            // nest at row 1 to row 5, then along row 5 to the digger at column 3.
            var game = new EngineHarness("TotalMonstersCount=\"1\" VisibleMonstersCount=\"1\" EnemyAppearanceDelay=\"00:00:08\"" + Slow,
                "##############N", "##############.", "##############.", "#E############.", "##D............", "###############");

            // No enemy exists at 4900 ms; by 5200 ms one has appeared on the nest cell, row 1,
            // column 15.
            game.Run(4900);
            Assert.Empty(game.Model.AllObjects.OfType<Enemy>());
            game.Run(300);
            var enemy = game.Model.AllObjects.OfType<Enemy>().Single();
            Assert.Equal(new Cylarel.FieldGamesBaseModel.Coordinates(1, 15), enemy.Cell);

            var tunnel = new System.Collections.Generic.HashSet<Cylarel.FieldGamesBaseModel.Coordinates>();
            // Up to 400 steps of 50 ms (20 s) are run until the digger is broken, recording every
            // cell the enemy occupies.
            for (var i = 0; i < 400 && !game.Digger.IsBroken; i++)
            {
                game.Run(50);
                tunnel.Add(enemy.Cell);
            }

            Assert.True(game.Digger.IsBroken);
            Assert.Equal(2, game.Model.AvailablePlayerObjects);
            // Every recorded cell lies in column 15 or row 5, so the enemy stayed in the tunnel;
            // with Slow it is still a Nobbin when it kills the digger.
            Assert.All(tunnel, cell => Assert.True(cell.Column == 15 || cell.Row == 5));
            Assert.Equal(EneyMode.Nobbin, enemy.Mode);
        }

        [Fact]
        public void ContinuingAfterDeathRemovesTheEnemiesAndRestoresTheDigger()
        {
            var game = new EngineHarness(Quiet + Slow, "..............E", "", "", "", "D.........");
            // A Nobbin placed next to the digger breaks it within 200 ms.
            game.Model.CreateEnemy(EneyMode.Nobbin, new Cylarel.FieldGamesBaseModel.Coordinates(5, 2), new RecordingAnimator());
            game.Run(200);
            Assert.True(game.Digger.IsBroken);

            // Continuing brings the digger back and removes all enemies but does not give back the
            // life already lost.
            game.Model.ContinueAfterDiggerDeath();

            Assert.False(game.Digger.IsBroken);
            Assert.Empty(game.Model.AllObjects.OfType<Enemy>());
            Assert.Equal(2, game.Model.AvailablePlayerObjects);
        }

        [Fact]
        public void WithNoLifeLeftTheModelAsksForANameAndKeepsTheTenBestResults()
        {
            var game = new EngineHarness(Quiet + Slow, "..............E", "", "", "", "D.........");
            // Loads ten results scored 100 to 1000; the handler below answers the name request at
            // once and lets the game go on.
            game.Model.LoadResults(TenResults());
            game.Model.RequestUserName += (sender, args) =>
            {
                args.UserName = "Jürgen";
                args.Entered = true;
                args.RaiseContinueEvent();
            };
            // 750 beats the lowest result (100), so it qualifies for the best results.
            game.Model.IncreaseScore(750);

            LoseAllLives(game);

            Assert.Equal(0, game.Model.AvailablePlayerObjects);
            Assert.Equal(1, game.GameOvers);
            // The list stays at ten: 100 is dropped and the new 750 entry takes its place; the
            // champion bar shows the best score, 1000.
            Assert.Equal(10, game.Model.Results.Count);
            Assert.DoesNotContain(game.Model.Results, r => r.Score == 100);
            Assert.Contains(game.Model.Results, r => r.Name == "Jürgen" && r.Score == 750);
            Assert.Equal(1000, game.Model.ChampionBar.Value);
        }

        [Fact]
        public void AScoreBelowTheTenBestOrNobodyToAskEndsTheGameWithoutAName()
        {
            var game = new EngineHarness(Quiet + Slow, "..............E", "", "", "", "D.........");
            game.Model.LoadResults(TenResults());
            var asked = false;
            game.Model.RequestUserName += (sender, args) => asked = true;

            // A score of 0 does not beat the lowest result, so no name is asked for and the
            // results are left as they were.
            LoseAllLives(game);

            Assert.False(asked);
            Assert.Equal(1, game.GameOvers);
            Assert.Equal(100, game.Model.Results.Min(r => r.Score));

            // A score that would make the best results, with nobody there to ask for a name, ends the game too.
            var unasked = new EngineHarness(Quiet + Slow, "..............E", "", "", "", "D.........");
            // No results are loaded and no handler is attached, so the game ends without adding
            // any entry.
            unasked.Model.IncreaseScore(750);
            LoseAllLives(unasked);

            Assert.Equal(1, unasked.GameOvers);
            Assert.Empty(unasked.Model.Results);
        }

        [Fact]
        public void AnExtraLifeComesEveryTwentyThousandPoints()
        {
            var game = new EngineHarness(Quiet, "..............E", "", "", "", "D");

            // Lives start at 3: reaching 20001 gives a fourth, 39001 is still below the next
            // threshold, and 40001 gives a fifth.
            game.Model.IncreaseScore(19999);
            Assert.Equal(3, game.Model.AvailablePlayerObjects);
            game.Model.IncreaseScore(2);
            Assert.Equal(4, game.Model.AvailablePlayerObjects);
            game.Model.IncreaseScore(19000);
            Assert.Equal(4, game.Model.AvailablePlayerObjects);
            game.Model.IncreaseScore(1000);
            Assert.Equal(5, game.Model.AvailablePlayerObjects);
        }

        [Fact]
        public void StoreStringsKeepTheLevelLivesAndScore()
        {
            var levels = new[]
            {
                EngineHarness.Level(Quiet, "", "", "", "", "DE"),
                EngineHarness.Level(Quiet, "..............E", "", "", "", "D#E")
            };
            var game = new EngineHarness(levels);
            // Level 1 here is a single emerald next to the digger, so these runs complete it with
            // 25 points before moving to level 2.
            game.Run(1100, PlayerAction.MoveRight);
            game.Run(100);
            game.StartNextLevel();
            var stored = game.Model.ToStoreString();

            var restored = new EngineHarness(levels);
            // A second model built from the same levels takes the stored string and returns to
            // level 2 with 4 lives and 25 points.
            restored.Model.FromStoreString(stored);

            Assert.Equal(2, restored.Model.Level.Id);
            Assert.Equal(4, restored.Model.AvailablePlayerObjects);
            Assert.Equal(25, restored.Model.PretenderBar.Value);
        }

        [Fact]
        public void SettingsAndResultsSurviveTheirStoreStrings()
        {
            var settings = new GameSettings { PlaySound = false, ShowScreenControls = false, BestResultsCount = 5, NumberOfApplicationRuns = 7, IsRated = true };
            var loaded = new GameSettings();
            loaded.LoadFromString(settings.ToStoreString());

            Assert.False(loaded.PlaySound);
            Assert.False(loaded.ShowScreenControls);
            Assert.Equal(5, loaded.BestResultsCount);
            Assert.Equal(7, loaded.NumberOfApplicationRuns);
            Assert.True(loaded.IsRated);

            // A name with Cyrillic letters, an umlaut and single quotes checks that the store
            // string keeps such characters intact.
            var results = new ResultCollection { new Result { Name = "Ёжик 'Jürgen'", Score = 1234 } };
            var restored = ResultCollection.FromStoreString(results.ToStoreString());

            Assert.Equal("Ёжик 'Jürgen'", restored.Single().Name);
            Assert.Equal(1234, restored.Single().Score);
        }

        /// <summary>
        /// Ten best results, scored 100 to 1000.
        /// </summary>
        /// <summary>
        /// Lets a Nobbin beside the digger kill it once for each of its three lives.
        /// </summary>
        private static void LoseAllLives(EngineHarness game)
        {
            // The first pass calls ContinueAfterDiggerDeath before any death has happened; each
            // pass then places a Nobbin at row 5, column 2 beside the digger and runs 200 ms,
            // enough for it to kill.
            for (var life = 3; life > 0; life--)
            {
                game.Model.ContinueAfterDiggerDeath();
                game.Model.CreateEnemy(EneyMode.Nobbin, new Cylarel.FieldGamesBaseModel.Coordinates(5, 2), new RecordingAnimator());
                game.Run(200);
            }
        }

        private static string TenResults()
        {
            var results = new ResultCollection();
            // Scores 100, 200, …, 1000 under the names Player1 to Player10.
            for (var i = 1; i <= 10; i++)
            {
                results.Add(new Result { Name = "Player" + i, Score = i * 100 });
            }

            return results.ToStoreString();
        }

        /// <summary>
        /// Ten-minute transform times, so no enemy changes between Hobbin and Nobbin within a test.
        /// </summary>
        private const string Slow = " HobbinToNobbinTransformTime=\"00:10:00\" NobbinToHobbinTransformTime=\"00:10:00\"";
    }
}
