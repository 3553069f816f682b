/*
 * Drives the leaderboard scene through the Play harness, against a server that the constructor
 * seeds with nine players. It checks the title, rows, trophies and the player's own rank on the
 * money, gold and battle boards, and paging by drag. The seeding formulas fix each board's order,
 * so expected names and ranks can be read off them.
 */
using System;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>Issue 11: the leaderboards (scene 8), against a server of the test's own holding nine
/// other players: Seed1..Seed9 richer in money, poorer in gold, Seed9 with the most wins.</summary>
public class RankTests : OwnServer
{
	public RankTests()
	{
		for (int i = 1; i <= 9; i++)
		{
			PlayerRec o = server.state.NewPlayer(server.state.NewAccount().accountid);
			o.name = "Seed" + i;
			o.lv = (short)i;
			// Money falls as i rises: Seed1 has 9900 and Seed9 has 9100, so Seed1 leads the money
			// board. Gold and wins rise with i, so Seed9 leads those boards among the seeds.
			o.money = 10000 - i * 100;
			o.gold = i * 10;
			o.winbattle = i;
		}
	}

	[Fact]
	public void TopOpensTheMoneyBoardAndTheTabsSwitchBoards()
	{
		using (Play p = Play.InMenu("FEMALE", "Ranker"))
		{
			p.Do("click TOP");
			p.Wait(3);
			Assert.Equal(Internationalization.QueryLocalText(10026), p.Label("BT_RANKTITLE"));
			Assert.Equal("BT_MONEY is disabled", p.Do("click BT_MONEY"));
			for (int i = 0; i < 8; i++)
			{
				Assert.Equal("No." + (i + 1), p.Label("BT_LIST/" + i + "/NO"));
				Assert.Equal("Seed" + (i + 1), p.Label("BT_LIST/" + i + "/NAME"));
				// Only the first three rows carry a trophy.
				Assert.Equal(i < 3, (bool)p.Find("BT_LIST/" + i + "/TROPHY"));
			}
			Assert.Equal("9900", p.Label("BT_LIST/0/TEXT"));
			Assert.Equal("1", p.Label("BT_LIST/0/TITLE"));
			// Ten players in all, and the new player sits below every seed on money, so her own
			// rank is 10.
			Assert.Equal("10", p.Label("BT_RANK"));

			p.Do("click BT_GOLD");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(10027), p.Label("BT_RANKTITLE"));
			Assert.Equal("Ranker", p.Label("BT_LIST/0/NAME"));
			// The new player has more gold than Seed9's 90, so she heads the gold board and Seed9
			// follows.
			Assert.Equal(server.state.ByPid(PlayerManager.MainID).gold.ToString(), p.Label("BT_LIST/0/TEXT"));
			Assert.Equal("Seed9", p.Label("BT_LIST/1/NAME"));
			Assert.Equal("1", p.Label("BT_RANK"));

			p.Do("click BT_BATTLE");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(10028), p.Label("BT_RANKTITLE"));
			Assert.Equal("Seed9", p.Label("BT_LIST/0/NAME"));
			Assert.Equal("9", p.Label("BT_LIST/0/TEXT"));
			Assert.Equal("10", p.Label("BT_RANK"));
		}
	}

	[Fact]
	public void DraggingTheRowsPagesAndReturnGoesBackToTheMenu()
	{
		using (Play p = Play.InMenu("MALE", "Pager"))
		{
			p.Do("click TOP");
			p.Wait(3);
			// With eight rows a page, ten players make two pages. The second shows rank 9 (Seed9)
			// and the new player at rank 10 in rows 0 and 1.
			p.Do("drag 0 100");
			p.Wait(1);
			Assert.Equal("No.9", p.Label("BT_LIST/0/NO"));
			Assert.Equal("Pager", p.Label("BT_LIST/1/NAME"));
			Assert.False(p.Find("BT_LIST/2"), "a short last page hides the spare rows");
			// Past the last page nothing changes.
			p.Do("drag 0 100");
			p.Wait(1);
			Assert.Equal("No.9", p.Label("BT_LIST/0/NO"));
			p.Do("drag 0 -100");
			p.Wait(1);
			Assert.Equal("No.1", p.Label("BT_LIST/0/NO"));
			Assert.True(p.Find("BT_LIST/7"));

			p.Do("click BT_RETURN");
			p.Wait(3);
			Assert.True(p.Find("UIMENU"), "back at the menu");
		}
	}
}
