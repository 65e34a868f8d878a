/*
 * Inspector-facing component whose only content is a serialized list of prefab references.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabContainer : MonoBehaviour
{
	[Tooltip("This is a list of prefabs that need to be in memory so there's no lag when first initiating them.")]
	public List<GameObject> prefabs;
}
