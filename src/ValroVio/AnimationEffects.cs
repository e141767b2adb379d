/*
 * Spawns pooled effect prefabs at chosen attachment transforms. Start preloads each poolEffects
 * prefab into the "effects" pool when an ObjectPreloader exists. bindNode picks the current node
 * by index. positionEffect and parentEffect then spawn an effect at that node. Until bindNode
 * succeeds no node is set, so spawning only logs a message.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

namespace ValroVio {

    public class AnimationEffects : MonoBehaviour
    {
        public List<Transform> nodes = new List<Transform>();
        public List<GameObject> poolEffects = new List<GameObject>();

        Transform currentNode;

        void Start()
        {
            if (ObjectPreloader.Singleton != null)
            {
                for (int i = 0; i < poolEffects.Count; i++)
                {
                    ObjectPreloader.Singleton.Preload("effects", poolEffects[i]);
                }
            }
        }

        /// <summary>
        /// An out-of-range index keeps the previously bound node and only logs.
        /// </summary>
        public void bindNode(int index)
        {
            if (index >= 0 && index < nodes.Count)
            {
                currentNode = nodes[index];
            }
            else
            {
                Debug.Log("Invalid animation effect index " + index);
            }
        }

        public void positionEffect(GameObject effect)
        {
            InstantiateEffect(effect, currentNode, false);
        }


        public void parentEffect(GameObject effect)
        {
            InstantiateEffect(effect, currentNode, true);
        }

        void InstantiateEffect(GameObject effect, Transform node, bool isParented)
        {
            if (node != null)
            {
                Transform instance = PathologicalGames.PoolManager.Pools["effects"].Spawn(effect);
                // The delayed despawn returns the instance to the pool after 2 seconds, so every
                // effect lives that long.
                PathologicalGames.PoolManager.Pools["effects"].Despawn(instance, 2);
          
                if (instance == null)
                {
                    return;
                }

                // A parented effect follows the node and keeps its world rotation. An unparented
                // one copies the node's position and rotation once and then stays in world space.
                if (isParented)
                {
                    instance.parent = node;
                    instance.localPosition = Vector3.zero;
                }
                else
                {
                    instance.parent = null;
                    instance.position = node.position;
                    instance.rotation = node.rotation;
                }
            }
            else
            {
                Debug.Log("Undefined animation effect node");
            }

        }
    }
}
