/*
 * Serializable pair of prefabs for one block type: the block itself and its separate
 * visualization, which BlockCreator instantiates side by side.
 */
using UnityEngine;
using NGridBlocks;

namespace NBlockCreator
{
	[System.Serializable]
	internal class BlockCreationPrefabs
	{
		[SerializeField] private GameObject blockPrefab;

		[SerializeField] private GameObject blockVisualizationPrefab;

		public GameObject BlockPrefab
		{
			get { return blockPrefab; }
		}

		public GameObject BlockVisualizationPrefab
		{
			get { return blockVisualizationPrefab; }
		}

	}
}
