/*
 * Holds the map's tiles as an array and as a lookup by tile type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class Map : MonoBehaviour
{
	public MapTile[] tiles;
	public Dictionary<MapTileType, MapTile[]> mapTiles;
}
