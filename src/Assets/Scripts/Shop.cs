/*
 * Builds and refreshes the in-game shop list shown by a Scaleform movie. Shop.init creates one
 * ShopItem per shop type from ShopTable, each owning a movie object that redraw fills from the
 * type's lock state, counts, price and decoration bonus. resetShop redraws every item, resolves
 * items waiting on another entity to that entity's level, keeps the visible ones and sorts them
 * with compByLvl. It then copies them into the movie's dataProvider and asks the movie to update;
 * until init has run, resetShop does nothing.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using Scaleform;

/// <summary>
/// One shop entry. needLevel is the level used for sorting and for the next-level mark; display is
/// false when the entry should be left out of the list.
/// </summary>
public class ShopItem
{
    public Value visuals;

    public string itemName;
    public int needLevel;

    public bool isOn = true;

    public bool display = true;

    public ShopItem(ShopType type)
    {
        visuals = InterfaceMC.instance.CreateObject("Object");
        itemName = type.name;
        visuals.SetMember("entityName", itemName);
        visuals.SetMember("pageID", (int)type.page);
        visuals.SetMember("imgIcon", Entities.GetEntityPrefab(type.name).iconID);
        visuals.SetMember("enabled", true);
        redraw(type);
    }

    /// <summary>
    /// Only the type with the same name may redraw an item; any other is logged as an error and
    /// ignored.
    /// </summary>
    public void redraw(ShopType type)
    {
        if (type.name != itemName)
        {
            Debug.LogError("Sending wrong goods to the shop!");
            return;
        }

        // needLevel is looked up only while it is 0 and is kept across later redraws unless a lock
        // case below overwrites it.
        if (needLevel == 0)
        {
            needLevel = ShopTable.getMinLevel(itemName);
        }

        visuals.SetMember("txtName", Language.GetValue(itemName));

        isOn = type.disabled == disableType.ENABLED;
        visuals.SetMember("lock", !isOn);
        display = true;

        if (isOn)
        {
            if (type.myConditions.ContainsKey(itemName))
            {
                // The limit shown is one more than the larger of the condition's y and phantomMax,
                // so y 2 and phantomMax 0 with one owned reads 1/3.
                int maxCount = Mathf.Max((int)type.myConditions[itemName].y, type.phantomMax) + 1;
                visuals.SetMember("txtCount", PlayerEntities.getSingleCount(itemName).ToString() + "/" + maxCount.ToString());
            }
            else
            {
                visuals.SetMember("txtCount", String.Empty);
            }
            visuals.SetMember("txtText", Language.GetValue("shop_avail"));
            if (Shop.newNames.Contains(itemName))
            {
                visuals.SetMember("imgMark", 1);
            }
            else
            {
                visuals.SetMember("imgMark", 0);
            }
            // A positive price picks price icon 2, anything else icon 1. The number shown is the
            // absolute rounded price scaled by 1 + 0.5 * mult, so price 100 with mult 2 shows 200
            // and price -40 with mult 0 shows 40.
            if (type.price > 0)
            {
                visuals.SetMember("imgPrice", 2);
            }
            else
            {
                visuals.SetMember("imgPrice", 1);
            }
            visuals.SetMember("txtPrice", Mathf.Abs(Mathf.RoundToInt(type.price * (1 + 0.5f * type.mult))).ToString());
        }
        else
        {
            // Items locked by MAXCOUNT are hidden and skip the rest of the drawing.
            if (type.disabled == disableType.MAXCOUNT)
            {
                display = false;
                return;
            }

            visuals.SetMember("txtCount", String.Empty);

            visuals.SetMember("txtPrice", String.Empty);
            visuals.SetMember("imgPrice", 0);
            visuals.SetMember("imgMark", 9);
            if (type.disabled == disableType.NEEDENTITY)
            {
                visuals.SetMember("txtText", Language.GetValue("shop_need", Language.GetValue(type.blocker).ToLower()));
                // -32 marks an item waiting on another entity; resetShop replaces it with the
                // blocker's levelNeeded.
                needLevel = -32;
            }
            else if (type.disabled == disableType.NEEDLEVEL)
            {
                visuals.SetMember("txtText", Language.GetValue("shop_level", type.levelNeeded.ToString()));
                needLevel = type.levelNeeded;
            }
        }

        bool simpleBg = true;
        // Decorations with a positive tourBonus show it as a badge; every other item has the badge
        // cleared.
        if (itemName.StartsWith("dec_"))
        {
            int magic = ((Decor)Entities.GetEntityPrefab(itemName)).tourBonus;
            if (magic > 0)
            {
                visuals.SetMember("imgMagic", 5);
                visuals.SetMember("txtMagic", ((Decor)Entities.GetEntityPrefab(itemName)).tourBonus.ToString());
                simpleBg = false;
            }
        }

        if (simpleBg)
        {
            visuals.SetMember("imgMagic", 0);
            visuals.SetMember("txtMagic", String.Empty);
        }
    }
}

public class Shop
{
    static bool ready = false;
    public static List<string> newNames = new List<string>();

    private static Value data;

    public static Value visuals;
    public static Value goodGrab;

    public static Dictionary<string, ShopItem> Items;

    /// <summary>
    /// Creates one ShopItem per type returned for the current entity count. resetShop later indexes
    /// Items by the keys it receives, so every such type must have been created here.
    /// </summary>
    public static void init(Value shopRoot)
    {
        Items = new Dictionary<string, ShopItem>();
        visuals = shopRoot;
        Dictionary<string, ShopType> types = ShopTable.getTypes(PlayerEntities.getEntityCount());
        data = visuals.GetMember("dataProvider");

        foreach (KeyValuePair<string, ShopType> pair in types)
        {
            Items[pair.Key] = new ShopItem(pair.Value);
        }

        ready = true;
        resetShop(types);
    }

    public static void resetShop(Dictionary<string, ShopType> types = null)
    {
        if (!ready) return;

        visuals.GetMember("txtName").SetMember("text", Language.GetValue("fc_gameshop"));
        // When no types are passed in, they are fetched again for the current entity count.
        if (types == null)
        {
            types = ShopTable.getTypes(PlayerEntities.getEntityCount());
        }
        List<ShopItem> itemList = new List<ShopItem>();

        foreach (KeyValuePair<string, ShopType> pair in types)
        {
            ShopItem item = Items[pair.Key];
            item.redraw(pair.Value);
            if (item.needLevel == -32)
            {
                // The blocker's entry must exist in types for this lookup.
                item.needLevel = types[pair.Value.blocker].levelNeeded;
            }
            if (item.display)
            {
                itemList.Add(item);
            }
            // Items unlocked at exactly the next player level get mark 5, overriding the mark
            // redraw set.
            if (item.needLevel == Player.instance.level + 1)
            {
                item.visuals.SetMember("imgMark", 5);
            }
        }

        itemList.Sort(compByLvl);

        // The dataProvider array is resized to the visible count and refilled in sorted order.
        data.SetArraySize((uint)itemList.Count);
        for (int i = 0; i < itemList.Count; i++)
        {
            data.SetElement((uint)i, itemList[i].visuals);
        }
        visuals.Invoke("update");
    }

    /// <summary>
    /// Enabled items come first, then lower needLevel, then, at equal level, items not starting
    /// with an_ before those that do, then by name. For example, enabled level 5 items an_cow and
    /// dec_tree sort dec_tree first.
    /// </summary>
    public static int compByLvl(ShopItem x, ShopItem y)
    {
        if ((!x.isOn && y.isOn) || (x.isOn == y.isOn && (x.needLevel > y.needLevel || (x.needLevel == y.needLevel && x.itemName.StartsWith("an_") && !y.itemName.StartsWith("an_")))))
            return 1;
        if ((x.isOn && !y.isOn) || (x.isOn == y.isOn && (x.needLevel < y.needLevel || (x.needLevel == y.needLevel && y.itemName.StartsWith("an_") && !x.itemName.StartsWith("an_")))))
            return -1;
        return String.Compare(x.itemName, y.itemName); 
    }
}
