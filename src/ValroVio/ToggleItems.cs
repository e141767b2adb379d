/*
 * Cycles through a set of instantiated items at one spot, showing one at a time. Each game start
 * rebuilds the items as inactive child instances, shows the first, and schedules NextState, which
 * reschedules itself every delay seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{	
	public class ToggleItems : MonoBehaviour 
	{												
		public Transform[] itemPrefabs;
		public bool loopItems;
		public float delay = 0.5f;
		public bool stopWhenDestroyed = true;
		
		private int currentIndex;
		private List<Transform> items = new List<Transform>();
		private Transform currentItem;		
		
		void Awake () 
		{
			EventManager.OnGameStart += OnGameStart;					
		}						
		
		void OnDestroy()
		{
			EventManager.OnGameStart -= OnGameStart;	
		}
		
		void OnGameStart()
		{
			BeginToggle();
		}
		
		void BeginToggle()
		{	
			int count = items.Count;
			
			for(int i = 0; i < count; i++)
			{
				Transform item = items[i];
				
				// Old instances without a GameEnt are destroyed; instances that have a GameEnt are
				// left out of this cleanup.
				if(item != null && item.GetComponent<GameEnt>() == null)
				{
					Destroy(item.gameObject);
				}
			}
			
			items.Clear();
			
			for(int i = 0; i < itemPrefabs.Length; i++)
			{
				Transform itemPrefab = itemPrefabs[i];
				Transform itemInstance = Instantiate(itemPrefab, transform.position, transform.rotation) as Transform;
				GameEnt itemEnt = itemInstance.GetComponent<GameEnt>();
				
				if(itemEnt != null)
				{
					itemEnt.spawnedDuringRuntime = true;
				}
				
				itemInstance.parent = transform;				
				itemInstance.gameObject.SetActive(false);
				items.Add(itemInstance);
			}		
			
			SwitchItem(0);
			
			CancelInvoke("NextState");
			Invoke("NextState", delay);
		}
		
		void NextState()
		{
			
			if(stopWhenDestroyed)
			{
				// With stopWhenDestroyed set, a missing or deactivated current item ends the
				// cycle, because no further NextState is scheduled.
				if(currentItem == null || !currentItem.gameObject.activeSelf) return;
			}
			
			// The current item advances only while its renderer is visible to some camera;
			// otherwise the call just waits another delay.
			if(currentItem != null && currentItem.renderer.isVisible)
			{
				int next = currentIndex + 1;
				if(next >= items.Count)
				{
					if(loopItems)
					{
						next = 0;
					}
					else
					{
						// Without looping, reaching the last item stops the cycle.
						return;
					}
				}
				
				SwitchItem(next);
			}			
			
			Invoke("NextState", delay);
		}
		
		void SwitchItem(int index)
		{						
			if(currentItem != null)
			{
				currentItem.gameObject.SetActive(false);
			}
			
			currentIndex = index;
			currentItem = items[index];	
			
			if(currentItem != null)
			{
				currentItem.gameObject.SetActive(true);
			}
		}
	}
}
