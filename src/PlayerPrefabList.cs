/*
 * Holds the character prefabs and each character's price, indexed by character number.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerPrefabList : Singleton<PlayerPrefabList>
{
	public List<GameObject> playerPrefabs;
	public int[] characterPrice;
	protected override void Awake ()
	{
		base.Awake ();
	}
}
