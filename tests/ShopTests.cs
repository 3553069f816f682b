/*
 * Drives the shop, cart, try-on screen and prop purchases through the Play harness against a
 * server owned by the test. After each step it checks the client's player (Me) and the server's
 * record of the same player (Rec). Icons reads the sprite names of the shown rows, and ClickRow
 * uses them to tap a row by item id instead of by position. Prices in the trailing comments give
 * the worked totals that the balance assertions expect.
 */
using System;
using System.Collections.Generic;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>Issue 6: the shop, the cart, props and the outfit, against a server of the test's own.</summary>
public class ShopTests : OwnServer
{
	/// <summary>
	/// Looked up again on each call, so it reflects the server state after every purchase.
	/// </summary>
	PlayerRec Rec()
	{
		return server.state.ByPid(PlayerManager.MainID);
	}

	static Player Me()
	{
		return GameSupport.GetPlayerManager().GetMain();
	}

	/// <summary>The icons of the rows shown in a list, in order.</summary>
	static List<string> Icons(Play p, string list)
	{
		List<string> icons = new List<string>();
		// Hidden rows are skipped. Cart rows (UIBUYITEM) keep their icon under BUY_ICON, and the
		// other lists under SHOP_ICON.
		foreach (Transform row in p.Find(list).transform)
			if (row.gameObject.activeSelf)
				icons.Add(row.Find(row.name.StartsWith("UIBUYITEM") ? "BUY_ICON" : "SHOP_ICON").GetComponent<UISprite>().spriteName);
		return icons;
	}

	/// <summary>Taps the row of an item in a list (rows are named after their prefab).</summary>
	static void ClickRow(Play p, string list, int id)
	{
		// Takes the 1-based position among shown rows as the #k suffix. A missing id gives IndexOf
		// -1, so k is 0, which the next assertion rejects.
		int k = Icons(p, list).IndexOf("icon_" + id) + 1;
		Assert.True(k > 0, "no row " + id + " in " + list);
		// Do answers with text such as "... is disabled" when a click is refused, so an empty
		// answer is required. Try-screen rows are UITryItem clones; shop rows are UIEquipItem
		// clones.
		Assert.Equal("", p.Do("click " + (list == "TRYLIST" ? "UITryItem" : "UIEquipItem") + "(Clone)#" + k));
		p.Wait(1);
	}

	static List<string> IconsOf(params int[] ids)
	{
		return new List<int>(ids).ConvertAll(i => "icon_" + i);
	}

	[Fact]
	public void TabsListOwnSexAndUnisexItemsNeitherOwnedNorDefault()
	{
		using (Play p = Play.InMenu("FEMALE", "Shopper"))
		{
			p.Do("click SHOP");
			p.Wait(1);
			// Not the own sex's type-1 body, no suit parts (3211, 3212), no male or default items.
			List<string> all = Icons(p, "SHOPLIST");
			// All ids have four digits, so an ordinal sort matches IconsOf's ascending ids.
			all.Sort(StringComparer.Ordinal);
			Assert.Equal(IconsOf(2101, 2102, 2301, 2302, 2401, 2402, 2501, 2502, 2601, 2602, 3101, 3201, 3301, 3601, 9001, 9003), all);
			p.Do("click SHOP_HEAD");
			p.Wait(1);
			Assert.Equal(IconsOf(2301, 2302, 3301), Icons(p, "SHOPLIST"));
			// The selected tab is disabled, so a second click on it is refused.
			Assert.Equal("SHOP_HEAD is disabled", p.Do("click SHOP_HEAD"));
			p.Do("click SHOP_PENDANT");
			p.Wait(1);
			Assert.Equal(IconsOf(2601, 2602, 3601), Icons(p, "SHOPLIST"));
			p.Do("click SHOP_PROPS");
			p.Wait(1);
			Assert.Equal(IconsOf(9001, 9003), Icons(p, "SHOPLIST"));
		}
	}

	[Fact]
	public void TryingOnChangesTheOutfitAndDefaultPutsTheSavedOneBack()
	{
		using (Play p = Play.InMenu("MALE", "Tryer"))
		{
			p.Do("click SHOP");
			p.Wait(1);
			p.Do("click SHOP_HEAD");
			p.Wait(1);
			ClickRow(p, "SHOPLIST", 1302);
			// Trying on changes only CurEquip. Equip, the saved outfit, keeps the default 1300
			// head.
			Assert.Equal("1100|1200|1302|1400|1500", Me().CurEquip);
			Assert.Equal("1100|1200|1300|1400|1500", Me().Equip);
			p.Do("click SHOP_DEFAULT");
			Assert.Equal("1100|1200|1300|1400|1500", Me().CurEquip);
			// A tried-on wing comes off too.
			p.Do("click SHOP_PENDANT");
			p.Wait(1);
			ClickRow(p, "SHOPLIST", 1601);
			Assert.True(p.Find("mount_back/1601"), "the wing is worn");
			p.Do("click SHOP_DEFAULT");
			p.Wait(0.1f);
			Assert.Equal("1100|1200|1300|1400|1500", Me().CurEquip);
			Assert.False(p.Find("mount_back/1601"), "the wing is off");
		}
	}

	[Fact]
	public void BuyingTheTriedOnOutfitPaysOwnsAndSavesIt()
	{
		using (Play p = Play.InMenu("FEMALE", "Buyer"))
		{
			int money = Rec().money, gold = Rec().gold;
			p.Do("click SHOP");
			p.Wait(1);
			// Nothing tried on: the cart is empty and paying sends nothing.
			p.Do("click SHOP_BUY");
			Assert.Empty(Icons(p, "BUY_LIST"));
			p.Do("click BUY_PAY");
			p.Wait(1);
			// With an empty cart, paying raises no prompt.
			Assert.Equal("", p.Pending());
			p.Do("click BUY_CLOSE");

			ClickRow(p, "SHOPLIST", 2301);	// 200 money
			ClickRow(p, "SHOPLIST", 2102);	// 20 gold
			p.Do("click SHOP_BUY");
			Assert.Equal(IconsOf(2102, 2301), Icons(p, "BUY_LIST"));
			p.Wait(0.5f);	// the menu keeps writing its GOLD label meanwhile
			Assert.Equal("20", p.Label("BUY_LIST/BUY_GOLD"));
			Assert.Equal("200", p.Label("BUY_MONEYCONSUME"));
			// The remainder is shown before paying: the balance less the 200 money.
			Assert.Equal((money - 200).ToString(), p.Label("BUY_MONEYREMAIN"));
			Assert.Equal("20", p.Label("BUY_GOLDCONSUME"));
			p.Do("click BUY_PAY");
			p.Wait(2);
			Assert.False(p.Find("UIBUY"), "the cart closes");
			Assert.Equal(money - 200, Rec().money);
			Assert.Equal(gold - 20, Rec().gold);
			Assert.Equal((money - 200).ToString(), p.Label("MONEY"));
			Assert.NotNull(State.Owned(Rec(), 2301));
			Assert.NotNull(State.Owned(Rec(), 2102));
			// The bought items are also worn: 2102 replaces 2100 and 2301 replaces 2300 in the
			// saved outfit, on both server and client.
			Assert.Equal("2102|2200|2301|2400|2500", Rec().equip);
			Assert.Equal(Rec().equip, Me().Equip);
			// Owned items leave the shop.
			p.Do("click SHOP_HEAD");
			p.Wait(1);
			// 2301 is now owned, so only 2302 and 3301 remain under the head tab.
			Assert.Equal(IconsOf(2302, 3301), Icons(p, "SHOPLIST"));
		}
	}

	[Fact]
	public void VipDiscountIsChargedAndAShortBalanceIsRefused()
	{
		using (Play p = Play.InMenu("MALE", "Vipper"))
		{
			p.Do("click VIP");
			p.Wait(1);
			p.Do("click VIPBUTTON");	// VIP 1 for 249 gold: 5% off
			p.Wait(1);
			p.Do("click VIPCLOSE");
			int money = Rec().money, gold = Rec().gold;
			Assert.Equal(51, gold);
			p.Do("click SHOP");
			p.Wait(1);
			ClickRow(p, "SHOPLIST", 1102);	// 20 gold
			ClickRow(p, "SHOPLIST", 1302);	// 15 gold
			ClickRow(p, "SHOPLIST", 1402);	// 10 gold
			ClickRow(p, "SHOPLIST", 1502);	// 18 gold
			p.Do("click SHOP_BUY");
			Assert.Equal(string.Format(Internationalization.QueryLocalText(10064), 5), p.Label("BUY_VIP"));
			// 20+15+10+18 = 63 gold, and 5% off gives 59.85, shown as 59. Then 51 - 59 leaves -8,
			// which the payment refuses.
			Assert.Equal("59", p.Label("BUY_GOLDCONSUME"));
			Assert.Equal("-8", p.Label("BUY_GOLDREMAIN"));
			Assert.Equal("0", p.Label("BUY_MONEYCONSUME"));
			p.Do("click BUY_PAY");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(4), p.Pending());
			p.Do("yes");
			Assert.True(p.Find("UIBUY"), "the cart stays open");
			Assert.Equal(money, Rec().money);
			Assert.Equal(gold, Rec().gold);
			// The refused payment adds nothing to the bag, which keeps its 5 entries, and the
			// saved outfit stays default.
			Assert.Equal(5, Rec().bag.Count);
			Assert.Equal("1100|1200|1300|1400|1500", Rec().equip);

			// Shoes and trousers for money instead: 35 gold and 400 money, less 5%.
			p.Do("click BUY_CLOSE");
			ClickRow(p, "SHOPLIST", 1401);
			ClickRow(p, "SHOPLIST", 1501);
			p.Do("click SHOP_BUY");
			p.Do("click BUY_PAY");
			p.Wait(2);
			// 400 money less 5% is 380, and 35 gold less 5% is 33.25, charged as 33.
			Assert.Equal(money - 380, Rec().money);
			Assert.Equal(gold - 33, Rec().gold);
		}
	}

	[Fact]
	public void APropIsBoughtAfterItsPromptAndAddsAHorn()
	{
		using (Play p = Play.InMenu("FEMALE", "Hornet"))
		{
			int money = Rec().money, gold = Rec().gold;
			p.Do("click SHOP");
			p.Wait(1);
			p.Do("click SHOP_PROPS");
			p.Wait(1);
			ClickRow(p, "SHOPLIST", 9003);
			// A prop tap opens a confirmation instead of adding to the cart. NO leaves the money
			// untouched.
			Assert.StartsWith(Internationalization.QueryLocalText(10060), p.Label("TEXT"));
			p.Do("click NO");
			p.Wait(1);
			Assert.Equal(money, Rec().money);
			ClickRow(p, "SHOPLIST", 9003);	// small horn, 100 money
			p.Do("click YES");
			p.Wait(1);
			Assert.Equal(1, Me().SmallBugle);
			Assert.Equal(1, Rec().sbugle);
			Assert.Equal(money - 100, Rec().money);
			ClickRow(p, "SHOPLIST", 9001);	// big horn, 5 gold
			p.Do("click YES");
			p.Wait(1);
			Assert.Equal(1, Me().BigBugle);
			Assert.Equal(gold - 5, Rec().gold);
			// The client's balance matches the server's, so the client was updated too.
			Assert.Equal(money - 100, Me().Money);
		}
	}

	[Fact]
	public void TheTryScreenSavesAnOwnedOutfitThatStaysAfterANewStart()
	{
		string data;
		using (Play p = Play.InMenu("FEMALE", "Dresser"))
		{
			// Listed twice in the bag: still one row, and the tabs keep working.
			for (int i = 0; i < 2; i++)
				Rec().bag.Add(new BagEntry { itemid = 2301, until = State.Now() + 3 * 86400 + 600 });
			p.Do("click TRY");
			p.Wait(2);
			p.Do("click TRY_HEAD");
			p.Wait(1);
			Assert.Equal(IconsOf(2300, 2301), Icons(p, "TRYLIST"));
			// The first row, the default 2300, uses text 10061. The bought 2301 formats 10062 with
			// its 3 days.
			Assert.Equal(Internationalization.QueryLocalText(10061), p.Label("TRYLIST/SHOP_TIME"));
			Assert.Equal(string.Format(Internationalization.QueryLocalText(10062), 3), p.Label("TRYLIST/SHOP_TIME#2"));
			ClickRow(p, "TRYLIST", 2301);
			p.Do("click TRY_SAVE");
			p.Wait(2);
			Assert.True(p.Find("UIMENU"), "back at the menu");
			Assert.Equal("2100|2200|2301|2400|2500", Rec().equip);
			data = p.DataPath;
		}
		// Starts the client again on the first run's data path, and the saved outfit must still be
		// worn.
		using (Play p = Play.Again(data))
		{
			Assert.Equal("2100|2200|2301|2400|2500", Me().Equip);
		}
	}

	[Fact]
	public void SavingAnUnboughtTriedOnItemIsRefused()
	{
		using (Play p = Play.InMenu("FEMALE", "Sneaky"))
		{
			p.Do("click SHOP");
			p.Wait(1);
			ClickRow(p, "SHOPLIST", 2302);
			p.Do("click SHOP_RETURN");
			p.Do("click TRY");
			p.Wait(2);
			p.Do("click TRY_SAVE");
			p.Wait(1);
			// 2302 was tried on but not bought, so saving is refused with prompt 3. Neither the
			// server's outfit nor the client's changes.
			Assert.Equal(Internationalization.QueryLocalText(3), p.Pending());
			p.Do("yes");
			Assert.True(p.Find("UITRY"), "the try screen stays open");
			Assert.Equal("2100|2200|2300|2400|2500", Rec().equip);
			Assert.Equal("2100|2200|2300|2400|2500", Me().Equip);
		}
	}
}
