// Stand-in for Cinemachine: a small replacement of the target group, keeping its list of members.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        public struct Target
        {
            public Transform target;
            public float weight, radius;
        }

        public List<Target> m_Targets = new List<Target>();

        public void AddMember(Transform t, float weight, float radius) { m_Targets.Add(new Target { target = t, weight = weight, radius = radius }); }
        public void RemoveMember(Transform t) { m_Targets.RemoveAll(m => m.target == t); }
    }
}
