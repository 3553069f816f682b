/*
 * Holds one equipment entry's settings as read from the equipment configuration, including price,
 * sex value and suit list.
 */
using UnityEngine;

public class EquipItem
{
	public int ID {get;set;}
	public string Name {get;set;}
	public string Icon {get;set;}
	public string Desc {get;set;}
	public int Price {get;set;}
	public byte Sex{get;set;}
	public int Type {get;set;}
	public int Version {get;set;}
	public string Suit {get;set;}
	public string Mount {get;set;}
	public int PriceType{get;set;}
}
