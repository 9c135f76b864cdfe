/*
 * Holds a building GameObject reference, set in the inspector or through the Building property.
 */
using UnityEngine;

using NGridBuilding;

namespace NOpponentBuilding
{
    public class OpponentBuilding : MonoBehaviour
    {
        [SerializeField] GameObject building;

        public GameObject Building
        {
            get { return building; }
            set { building = value; }
        }
    }
}
