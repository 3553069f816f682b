/*
 * Holds one effect's settings as read from the effect configuration.
 */
using UnityEngine;

public class EffectItem
{
	public int ID { get; set; } 
	public string Name { get; set; } 
	public float Duration { get; set; } 
	public int Version { get; set; } 
	public string Mount { get; set; }
	public int Type { get; set; } 
}
