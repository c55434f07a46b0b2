using System.Linq;
using MimeRia.Seism;
using MimeRia.StormEM;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WorldTests
    {
        [Fact]
        public void AnEarthquakeAlertsShakesAndWakesTheVolcano()
        {
            using Session s = GameStart.NewGame(2);
            SeismManager seism = Singleton<SeismManager>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall SeismManager.NewSeism 8 3\nframes 120");
            System.IO.File.WriteAllText("/tmp/h16/quake.txt", output);
            Assert.True(seism.GameSimulation.Count > 10);
            Assert.True(seism.AlertNextSeism);
            output += s.RunLogged("frames 300");
            System.IO.File.WriteAllText("/tmp/h16/quake.txt", output);
            Assert.False(seism.AlertNextSeism);
            Assert.True(Singleton<SistemicManager>.Access.RefVolcan.TargetTemperature.Value > 0);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AFullStormGaugeStrikesAndEmptiesAgain()
        {
            using Session s = GameStart.NewGame(2);
            StormEmManger storm = Singleton<StormEmManger>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall StormEmManger.NewStorm\nframes 30");
            Assert.Equal(1, Singleton<NotificationManager>.Access.transform.childCount);
            output += s.RunLogged("frames 600");
            System.IO.File.WriteAllText("/tmp/h16/storm.txt", output);
            Assert.Equal(10, storm.GetComponentsInChildren<LightningController>().Length);
            Assert.True(storm.StormLoading.Value < 0.1f);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
