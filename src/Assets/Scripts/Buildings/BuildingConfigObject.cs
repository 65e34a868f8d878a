/*
 * Holds the settings shared by every Building of one type: its engine, its live buildings, and the
 * shiny and rundown thresholds.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingConfigObject
{
    public BUILDING_TYPE buildingType;
    public List<Building> buildings = new List<Building>();
    public BuildingEngine engine;
    public int stateMinPercShiny = 70;
    public int stateMinPercRundown = 30;

    public BuildingConfigObject (BUILDING_TYPE bldType)
    {
        buildingType = bldType;
    }
}
