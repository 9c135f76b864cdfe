/*
 * Carries a pressed grid block as a BLOCK_PRESS event message, with an optional press location and
 * select-only flag. The one-argument constructor leaves the location unset and the flag false.
 */
using UnityEngine;
using NEventSystem;
using NGridBlocks;

namespace NBlockInput
{
	class BlockPressMessage : EventMessage
	{
		GridBlock block;
		Vector3 pressLocation;
		bool isPressLocationSpecified;
		private bool selectOnly = false;

		/// <summary>
		/// Readers should check IsPressLocationSpecified before using PressLocation, since here it
		/// keeps its default zero vector.
		/// </summary>
		public BlockPressMessage(GridBlock block)
			: base(EEventType.BLOCK_PRESS)
		{
			this.block = block;
			this.isPressLocationSpecified = false;
		}

		public BlockPressMessage(GridBlock block, Vector3 pressLocation, bool selectOnly=false)
			: base(EEventType.BLOCK_PRESS)
		{
			this.block = block;
			this.pressLocation = pressLocation;
			this.isPressLocationSpecified = true;
			this.selectOnly = selectOnly;
		}

		public GridBlock Block {
			set { block = value; }
			get { return block; }
		}

		public Vector3 PressLocation {
			get { return pressLocation; }
		}

		public bool IsPressLocationSpecified {
			get { return isPressLocationSpecified; }
		}

		public bool SelectOnly {
			get { return selectOnly; }
		}
	}
}
