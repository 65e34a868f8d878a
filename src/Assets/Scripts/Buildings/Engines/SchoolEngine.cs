/*
 * Uses the base engine and marks itself available whenever a building is initialised.
 */
using UnityEngine;
using System;

[Serializable]
public class SchoolEngine : BuildingEngine {

	override public void Init (Building target) {

		_isAvailable = true;
		
		base.Init (target);
	}
}
