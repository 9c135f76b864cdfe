/*
 * Declares an empty component type with no fields, methods or behavior.
 */
using UnityEngine;

namespace NTowerSaves {
	public class TowerSaves : MonoBehaviour {
	}
}
