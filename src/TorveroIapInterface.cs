/*
 * Declares the kinds of items that can be bought: two props, three lamps and thirteen wheels.
 * Goods ties one kind to an item index, an in-app purchase id and whether it has been bought.
 */
using UnityEngine;

public enum ItemType
{
    goodsPropThreeballs,
    goodsPropSuspension,
    goodsLampLight,
    goodsLampTruckSpotlight,
    goodsLampStrobeLight,
    goodsWheelwheel1,
    goodsWheelwheel2,
    goodsWheelwheel3,
    goodsWheelwheel4,
    goodsWheelwheel5,
    goodsWheelwheel6,
    goodsWheelwheel7,
    goodsWheelwheel8,
    goodsWheelwheel9,
    goodsWheelwheel10,
    goodsWheelwheel11,
    goodsWheelwheel12,
    goodsWheelwheel13
}

public class Goods
{
    public ItemType type;
    public bool isBuy;
    /// <summary>
    /// The -1 and empty defaults never survive, because the only constructor sets every field.
    /// </summary>
    public int itemIdx = -1;
    public string iapId = "";

    public Goods(ItemType type, int itemIdx, string iapId, bool isBuy)
    {
        this.type = type;
        this.itemIdx = itemIdx;
        this.iapId = iapId;
        this.isBuy = isBuy;
    }
}
