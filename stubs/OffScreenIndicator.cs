// Replacement for the outside off-screen indicator package: the scene's one indicator keeps the
// targets that it shows.
using System.Collections.Generic;
using UnityEngine;

namespace Greyman
{
    public class OffScreenIndicator : MonoBehaviour
    {
        public static OffScreenIndicator instance;

        public List<Transform> targets = new List<Transform>();

        void Awake()
        {
            instance = this;
        }

        public void AddIndicator(Transform target, int indicatorID)
        {
            targets.Add(target);
        }

        public void RemoveIndicator(Transform target)
        {
            targets.Remove(target);
        }
    }
}
