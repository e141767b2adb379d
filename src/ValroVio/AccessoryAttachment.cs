/*
 * Shows the accessory for one body slot on a character. On Start it spawns the equipped bundle's
 * accessory of its type from the "gear" pool and places it at the anchor. A preview event swaps in
 * the previewed bundle's matching accessory drawn with previewMaterial, and an equip event leaves
 * preview mode and reloads the equipped one. It records each spawned renderer's material so it can
 * put them back before returning the model to the pool.
 */
using UnityEngine;

namespace ValroVio {
	public class AccessoryAttachment : MonoBehaviour {
		public Accessory.AccessoryType type;
		
		public Material previewMaterial;
		
		public Material activeMaterial;
		
		[Tooltip("Anchor point to attach accessory")]
		public Transform anchor;
		
		private Transform currentModel;
		
		private bool isPreview;
		private Renderer[] renderers;
		/// <summary>
		/// Kept aligned with renderers, one original material per renderer at the same index.
		/// </summary>
		private Material[] materials;
		
		private void Awake() {
			// The events are static, so subscribing in Awake catches events raised before Start.
			AccessoriesManager.OnAccessoryBundleEquipped += OnAccessoryBundleEquipped;
			AccessoriesManager.OnAccessoryBundlePreviewed += OnAccessoryBundlePreviewed;
		}
		
		private void OnDestroy() {
			// Removing the handlers stops the static events from calling into a destroyed
			// attachment.
			AccessoriesManager.OnAccessoryBundleEquipped -= OnAccessoryBundleEquipped;
			AccessoriesManager.OnAccessoryBundlePreviewed -= OnAccessoryBundlePreviewed;
		}
		
		private void Start() {
			RefreshEquippedAccessoryBundle();	
		}
		
		private void RefreshEquippedAccessoryBundle() {
			if (AccessoriesManager.Singleton == null)
				return;
			
			// During preview the equipped bundle is not shown, so a refresh cannot overwrite the
			// previewed model.
			if (isPreview)
				return;
			
			AccessoryBundle bundle = AccessoriesManager.Singleton.GetEquippedAccessoryBundle();
			if (bundle != null) {
				Accessory[] accessories = bundle.accessories;
				if (accessories != null) {
					foreach (Accessory acc in accessories) {
						// Only the first accessory matching this slot is shown.
						if (acc.type == type) {
							ShowAccessory(acc);
							break;
						}
					}
				}
			}
		}
		
		private void ClearAccessory() {
			if (currentModel == null)
				return;
			for (int i =0; i<renderers.Length; i++) {
				// The pooled model is reused later, so it must get its own materials back before
				// it is despawned.
				renderers[i].material = materials[i];
			}
			PathologicalGames.PoolManager.Pools["gear"].Despawn(currentModel, true);
			renderers = null;
			currentModel = null;
		}
		
		private void ShowAccessory(Accessory accessory) {
			if (anchor==null)
				return;
			// Preview passes every accessory in the bundle, and this check keeps only the ones for
			// this slot.
			if(type!=accessory.type)
				return;
			
			ClearAccessory();
			currentModel = PathologicalGames.PoolManager.Pools["gear"].Spawn(accessory.modelPrefab);
			if (currentModel==null)
				return;
			
			renderers = currentModel.GetComponentsInChildren<Renderer>();
			materials = new Material[renderers.Length];
			int i = 0;
			foreach (Renderer renderer in renderers) {
				materials[i] = renderer.material;
				i++;
			}
			
			currentModel.position = anchor.position;
			currentModel.rotation = anchor.rotation;
			// Parenting comes after placement, so the model starts at the anchor's world position
			// and rotation.
			currentModel.localScale = Vector3.one;
			currentModel.parent = anchor;
			
			TweenScale.Begin(currentModel.gameObject, 0, Vector3.one);
			
			if(isPreview) {
				foreach(Renderer renderer in renderers) {
					// Originals were captured earlier, so ClearAccessory can undo this.
					renderer.material = previewMaterial;
				}
			}
			
			//Puts child in same layer as parent on accessoryClone
			int layer = anchor.gameObject.layer;
			ChangeLayersRecursively(currentModel, layer);
		}

		public static void ChangeLayersRecursively(Transform t, int targetLayer) {
		    t.gameObject.layer = targetLayer;
		    // Recurses through the whole subtree, so every nested child gets the anchor's layer.
		    foreach(Transform child in t) ChangeLayersRecursively(child, targetLayer);
		}
		
		void OnAccessoryBundlePreviewed(string id)
		{
			ClearAccessory();
			
			//clear current bundle would remove the currently equipped one, but we want to have it back when we return to inventory.
			
			isPreview = true;
			if (AccessoriesManager.Singleton != null) {
				AccessoryBundle bundle = AccessoriesManager.Singleton.GetAccessoryBundle(id);
				for (int i=0; i<bundle.accessories.Length; i++) {
					ShowAccessory(bundle.accessories[i]);
				}
			}
		}
		
		void OnAccessoryBundleEquipped(string id)
		{
			ClearAccessory();
			
			isPreview = false;
			RefreshEquippedAccessoryBundle();
		}
	}
}
