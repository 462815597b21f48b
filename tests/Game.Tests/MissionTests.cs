/*
 * Plays each campaign mission from 2 to 16 with Fly until the status leaves Play and expects a win
 * without any logged exception, after which the saved progress must equal the mission number. A
 * second theory checks that the route moves on to markers 2 and 3 in turn.
 */
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
    [Theory]
    [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
    [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)]
    [InlineData(12)] [InlineData(13)] [InlineData(14)] [InlineData(15)] [InlineData(16)]
    public void EachMissionPlaysToItsOwnWin(int mission)
    {
        PlayFromCampaign(mission);
        // Fly is bounded at 600 here; a mission that neither wins nor fails within it fails the
        // assertion.
        Assert.True(Fly(() => GameBehaviour.Instance.GameStatus != GameBehaviour.GameStatusEnum.Play, 600));
        Assert.Equal(GameBehaviour.GameStatusEnum.Win, GameBehaviour.Instance.GameStatus);
        Assert.DoesNotContain(Output, l => l.StartsWith("exception:"));
        ResetStatics();
        Assert.Equal(mission, PlayerPrefsFile.GetInt("progress", 0));
    }

    [Theory]
    [InlineData(2)] [InlineData(7)]
    public void TheRouteGoesOnToEachNewMarker(int mission)
    {
        PlayFromCampaign(mission);
        var level = GameBehaviour.Instance.CurrentLevelClass;
        foreach (var next in new[] { 2, 3 })
        {
            Assert.True(Fly(() => level.GetCurrentMarker() == GameBehaviour.Instance.markers[next], 300));
            // Right after the route moves to a new marker, that marker must not count as reached
            // yet.
            Assert.False(MarkerReached(level));
        }
    }
}
