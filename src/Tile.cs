/*
 * Records a map tile's spawn points. Awake caches the children of "items" as pickup slots, and
 * Init rebuilds the kid positions from either "kidPositions" or "kidPositions_flipped". Both
 * arrays start empty, so a tile without these children reports no slots.
 */
using UnityEngine;

public class Tile : MonoBehaviour 
{
	Transform kidsRoot; 
	Transform kidsRootFlipped; 
	public KidsPos[] kidsPositions = new KidsPos[0];
	public Transform[] itemPositions = new Transform[0];

	void Awake()
	{
		kidsRoot = transform.FindChild("kidPositions"); 
		kidsRootFlipped = transform.FindChild("kidPositions_flipped"); 
		
		Transform itemsRoot = transform.FindChild("items");
		if(itemsRoot != null)
		{
			int itemsCount = itemsRoot.childCount;
			itemPositions = new Transform[itemsCount];
			for(int i = 0; i < itemsCount; ++i)
				itemPositions[i] = itemsRoot.GetChild(i);
		}
	}

	public void Init(bool flipped = false)
	{
		// If the chosen root is missing, kidsPositions keeps its previous contents.
		Transform root = flipped ? kidsRootFlipped : kidsRoot;  

		if(root != null)
		{
			int childCount = root.childCount;
			kidsPositions = new KidsPos[childCount];
			for(int i = 0; i < childCount; ++i)
				kidsPositions[i] = new KidsPos(root.GetChild(i), true); 
		}
	}

}
