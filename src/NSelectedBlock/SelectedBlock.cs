/*
 * Holds a reference to one GridBlock, exposed through a plain get/set property.
 */
using UnityEngine;
using NGridBlocks;

namespace NSelectedBlock
{
public class SelectedBlock : MonoBehaviour
{
  private GridBlock block;

  public GridBlock Block
  {
    get
    {
      return this.block;
    }

    set
    {
      this.block = value;
    }
  }
}

}
