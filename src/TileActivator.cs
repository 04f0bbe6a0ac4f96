/*
 * Keeps a pool of map tile objects, grouped by TileType under this object, and shows one at a
 * time. AddTile registers each tile: it adds a Tile component, parents the tile here, deactivates
 * it and hides its "brks" and "brk" children. ActivateTile moves the activator to a position,
 * hides every tile, removes earlier spawned kids and pickups, then initialises and shows the
 * requested tile. SpawnKids and SpawnPickup then populate that tile through the shared
 * activatedTile, so they need an ActivateTile call first.
 */
using System.Collections.Generic;

using UnityEngine;

public class TileActivator : MonoBehaviour 
{
	//tile means map part
	//activator handles the tiles

	private Dictionary<TileType, List<GameObject>> tiles = new Dictionary<TileType, List<GameObject>>();
	private List<GameObject> allTiles = new List<GameObject>();
	private GameObject activatedTile = null;

	private List<GameObject> spawnedKids = new List<GameObject>();
	private List<GameObject> items = new List<GameObject>();

	public TileType activatedTileType; 

	public void AddTile(GameObject tileObject, TileType type)
	{
		List<GameObject> tileTypeList = null; 
		
		// A type's list is created the first time that type is added.
		if(!tiles.TryGetValue(type, out tileTypeList))
		{
			tileTypeList = new List<GameObject>();
			tiles.Add(type, tileTypeList);
		}

		if(tileTypeList != null)
		{
			tileTypeList.Add(tileObject);
			allTiles.Add(tileObject);

			tileObject.AddComponent<Tile>(); 
			tileObject.transform.parent = transform;
			tileObject.SetActive(false);

			int childCount = tileObject.transform.childCount;
			for(int i = 0; i < childCount; ++i)
			{
				GameObject child = tileObject.transform.GetChild(i).gameObject;
				if(child.name == "brks" || child.name == "brk")
					child.SetActive(false);
			}

			MeshRenderer[] meshes = tileObject.GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < meshes.Length; ++i)
			{
				meshes[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				meshes[i].receiveShadows = false;
			}
		}
	}

	public GameObject ActivateTile(Vector3 pos, TileType type, int index, GameObject[] kids, int numKids, bool kidFlippedPos = false)
	{
		transform.position = pos;

		// Every registered tile is hidden, not just the last one, so exactly one tile is visible
		// after the call.
		for(int i = 0; i < allTiles.Count; ++i)
			allTiles[i].SetActive(false); 


		for(int i = 0; i < spawnedKids.Count; ++i)
		{
			GameObject obj = spawnedKids[i];
			if(obj != null)
			{
				// Kids are destroyed only while still parented to this activator; kids moved
				// elsewhere survive and are just dropped from the list.
				if(obj.transform.parent == transform)
					Destroy(obj);
			}
		}
		
		spawnedKids.Clear(); 

		// Destroyed objects compare equal to null in Unity, so later passes skip entries that are
		// already gone.
		for(int i = 0; i < items.Count; ++i)
		{
			GameObject obj = items[i];
			if(obj != null)
				Destroy(obj);
		}

		// index must be below the count registered for type (see GetTileTypeCount), and the flip
		// flag picks which kid position set Init loads.
		activatedTile = tiles[type][index];
		activatedTileType = type;  

		Tile t = activatedTile.GetComponent<Tile>();
		t.Init(kidFlippedPos); 

		activatedTile.SetActive(true); 

		return activatedTile; 
	}

	public int GetItemSlotsCountFromTile(MapTileType type, int index)
	{
		Tile t = null;

		// Flipped and unflipped Free tiles share one pool, as do Middle tiles, and the count comes
		// from the tile's cached item slots.
		switch(type)
		{
		case MapTileType.Free:
		case MapTileType.FreeFlipped:
			t = tiles[TileType.Free][index].GetComponent<Tile>(); 
			break;

		case MapTileType.LeftOnly:
			t = tiles[TileType.Left][index].GetComponent<Tile>(); 
			break;

		case MapTileType.RightOnly:
			t = tiles[TileType.Right][index].GetComponent<Tile>(); 
			break;

		case MapTileType.Middle:
		case MapTileType.MiddleFlipped:
			t = tiles[TileType.Middle][index].GetComponent<Tile>(); 
			break;

		case MapTileType.LeftBarrier:
			t = tiles[TileType.BarrierLeft][index].GetComponent<Tile>(); 
			break;

		case MapTileType.RightBarrier:
			t = tiles[TileType.BarrierRight][index].GetComponent<Tile>();
			break;

		case MapTileType.Junction:
			t = tiles[TileType.Junction][index].GetComponent<Tile>();
			break;

		case MapTileType.SchoolZone:
			t = tiles[TileType.SchoolZone][index].GetComponent<Tile>();
			break;

		case MapTileType.FrontTraffic:
			t = tiles[TileType.FrontTraffic][index].GetComponent<Tile>();
			break;
		}

		return t.itemPositions.Length;
	}

	public void SpawnKids(GameObject[] kids, int numkids)
	{

		for(int i = 0; i < spawnedKids.Count; ++i)
		{
			GameObject obj = spawnedKids[i];
			if(obj != null)
			{
				if(obj.transform.parent == transform)
					Destroy(obj);
			}
		}

		spawnedKids.Clear(); 

		Tile t = activatedTile.GetComponent<Tile>(); 

		// Positions are drawn from a copy without replacement, so no two kids share a spot; with 3
		// positions and numkids 5, only 3 kids spawn.
		List<KidsPos> freepos = new List<KidsPos>(t.kidsPositions); 

		for(int i = 0; i < numkids; ++i)
		{
			if(freepos.Count > 0)
			{
				int rand = UnityEngine.Random.Range(0, freepos.Count);
				Transform kpos = freepos[rand].pos; 

				// Each kid uses a random prefab from kids and is placed at the slot's world
				// position and rotation.
				GameObject createdKid = Instantiate(kids[UnityEngine.Random.Range(0, kids.Length)], kpos.position, kpos.rotation);
				// Kids are parented to the activator rather than the tile, and the parent checks
				// on removal rely on this.
				createdKid.transform.parent = transform;

				freepos.RemoveAt(rand);

				spawnedKids.Add(createdKid); 
			}
		}
	}

	public bool SpawnPickup(Pickups pickupItem, bool coin = false)
	{
		
		// Earlier pickups are destroyed first, so each activator keeps only one spawned pickup.
		for(int i = 0; i < items.Count; ++i)
		{
			GameObject obj = items[i];
			if(obj != null)
				Destroy(obj);
		}

		if(activatedTile != null)
		{
			Tile t = activatedTile.GetComponent<Tile>(); 
			
			if(t.itemPositions.Length > 0)
			{
				// The pickup goes to a random item slot and is parented to it; the method returns
				// false with nothing spawned when no tile is active or the tile has no slots.
				Transform ipos = t.itemPositions[ UnityEngine.Random.Range(0, t.itemPositions.Length) ]; 
				
				GameObject item = Instantiate(pickupItem.gameObject, ipos.position, Quaternion.identity);
				item.transform.parent = ipos;
				
				items.Add(item); 

				return true;
			}

		}

		return false;
	}

	public int GetTileTypeCount(TileType type)
	{
		List<GameObject> toReturn = null;

		// A type that was never registered counts as 0.
		if(tiles.TryGetValue(type, out toReturn))
			return toReturn.Count;

		return 0;
	}
}
