using System.Collections.Generic;
using System.Linq;
using UnityEngine;

    public class DepthSortedChildren : MonoBehaviour
    {
        /// <summary>
        /// Orders the children by height, the lower one later, so that it is drawn over the ones above it
        /// </summary>
        public void UpdateSiblings()
        {
            List<Transform> children = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                children.Add(transform.GetChild(i));
            }

            children = children.OrderByDescending(x => x.position.y).ToList();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetSiblingIndex(i);
            }
        }
    }
