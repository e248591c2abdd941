using UnityEngine;
using DesignPattern;

public class MNRes : Singleton<MNRes>
{
    /// <summary>
    /// The gem sprite of the item's colour.
    /// </summary>
    public Sprite GetGem(Item item)
    {
        return Resources.Load<Sprite>("Gem/" + item._color);
    }
}
