using System;
using System.Linq;
using CALDEZO.IO;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class PlayProbeTests
{
	[Test]
	public void Probe()
	{
		SystemInfo.deviceUniqueIdentifier = "device-" + Guid.NewGuid().ToString("N");
		Scenes.Start();
		Prefs.SetBool("Consented", true);
		EngineDriver.RunSeconds(0.5f);
		if (Environment.GetEnvironmentVariable("TUNE") != null)
		{
			var scores = new[] { 0, 2, 4, 6, 8, 12, 16, 21, 27, 34 };
			for (var i = 0; i < 6; i++) typeof(SharkGrowInfo).GetField("health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Assets.Growing.SharkGrowth[i], 30 + 10 * i);
			for (var i = 0; i < 10; i++) typeof(GrowInfo).GetField("score", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Assets.Growing.BoatGrowth[i], scores[i]);
			foreach (var n in Enum.GetNames(typeof(SharkSkinType)).Concat(new[] { "DroidShark", "MacShark" }))
			{
				var skin = Assets.Prefab(n).GetComponent<SharkSkinReferences>();
				((SphereCollider)skin.sharkBody.ObsCollider).radius = float.Parse(Environment.GetEnvironmentVariable("TUNE"));
				((SphereCollider)skin.sharkMouth.ObsCollider).radius = float.Parse(Environment.GetEnvironmentVariable("TUNE")) * 0.6f;
			}
		}
		Actions.Click(Environment.GetEnvironmentVariable("MODE") ?? "KingOfTheSeaButton");
		Assets.GameConfig.gameData.MatchMaking.randomServerChance = 2f;
		Actions.Click("PlayButton");
		var logT = 0f;
		for (var t = 0f; t < 200f; t += 0.1f)
		{
			EngineDriver.Step(0.1f);
			if (t - logT >= 5f)
			{
				logT = t;
				var gd = GameLogic.gameData;
				if (gd == null) continue;
				Console.WriteLine($"t={t:0} time={gd.state.GameTime} shark={gd.state.SharkData.PlayerNickname} lvl={gd.state.SharkData.SharkLevel} hp={gd.state.SharkData.CurrentHealth} pickups={GameLogic.pickUpsInScene.Count} target={(Object.FindObjectOfType<SharkTargetBehavior>() is SharkTargetBehavior st ? st.transform.position + " hp" + st.state.Health : "-")}");
				foreach (var p in GameLogic.currentPlayers.Values)
					Console.WriteLine($"   {p.state.PlayerInfo.PlayerNickname,-10} {p.transform.position} s={p.state.PlayerInfo.PlayerScore} L={p.state.PlayerInfo.BoatLevel} shark={p.state.PlayerInfo.IsShark} dis={p.state.PlayerInfo.IsDisabled} enemy={(p.radar.enemyShark != null)}");
			}
		}
	}
}
