using UnityEngine;

/// <summary>
/// One outfit part in the checkout list (prefab UIBUYITEM). Nodes are looked up among all
/// descendants, all optional: BUY_ICON (UISprite), BUY_NAME (UILabel, the item's description),
/// BUY_GOLD (UILabel, the price) and BUY_PRICETYPE (UISprite, the currency the price is in).
/// </summary>
public class UIBuyItem : UIChildItem
{
	const string ICON = "BUY_ICON";
	const string NAME = "BUY_NAME";
	const string GOLD = "BUY_GOLD";
	const string PRICETYPE = "BUY_PRICETYPE";

	private static string[] aryName = { ICON, NAME, GOLD, PRICETYPE };

	void Awake()
	{
		FindNodes(aryName);
	}

	/// <summary>
	/// The equipment slot the item goes in.
	/// </summary>
	public int Type
	{
		get;
		set;
	}

	public string Icon
	{
		set
		{
			SetImage(ICON, value);
		}
	}

	public string Name
	{
		set
		{
			SetText(NAME, value);
		}
	}

	public int Gold
	{
		set
		{
			SetText(GOLD, value.ToString());
		}
	}

	/// <summary>
	/// 0 money, 1 gold: the same currency sprites the shop rows show. Other values leave the
	/// sprite as it is.
	/// </summary>
	public int PriceType
	{
		set
		{
			string[] aryType = { "UI_ButtonBack06", "UI_ButtonBack05" };
			if (value >= 0 && value < aryType.Length)
			{
				SetImage(PRICETYPE, aryType[value]);
			}
		}
	}
}
