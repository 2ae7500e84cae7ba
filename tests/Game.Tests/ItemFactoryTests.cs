/*
 * Saves two ItemData records into a package file in a fresh temporary folder and points the item
 * data path at that folder. It then checks that ItemFactory.init loads them, so lookups by id and
 * by name return the same object with nested states, actions and features intact.
 */
using System.IO;
using Xunit;

public class ItemFactoryTests
{
    [Fact]
    public void InitLoadsItemPackageFromDataFolder()
    {
        // Ends with a slash because the package path below is joined to it by plain string
        // concatenation.
        string dir = Path.Combine(Path.GetTempPath(), "itempkg-" + Path.GetRandomFileName()) + "/";
        Directory.CreateDirectory(dir);
        var apple = new ItemData { id = "item_apple", name = "苹果", classId = 1, cost = 12.5 };
        apple.stateCondList.Add(new ItemData.StateCondition { valueType = ItemData.LossValueType.LifeTime, maxValue = 10, stateName = "rotten" });
        apple.stateDict["rotten"] = new ItemData.ItemState { stateName = "腐烂", priority = 2 };
        // The default state is indexed without being added, so a new ItemData already holds it.
        apple.stateDict["default"].actPartList.Add(new ItemData.ActionPart { actionId = "3", hardAct = true, durabilityLoss = 1.5 });
        apple.stateDict["default"].featurePart.randomFeatureList.Add("ft_sweet");
        var ball = new ItemData { id = "item_ball", name = "皮球", canStack = true };
        BinaryData.saveDataPkg(dir + "ItemData.pkg", new[] { apple, ball });

        DataPathManager.itemData = dir;
        Assert.True(ItemFactory.instance.init());

        ItemData a = ItemFactory.instance.getItemData("item_apple");
        Assert.Same(a, ItemFactory.instance.getItemDataByName("苹果"));
        Assert.Equal(12.5, a.cost);
        Assert.Equal(ItemData.LossValueType.LifeTime, a.stateCondList[0].valueType);
        Assert.Equal(2, a.stateDict["rotten"].priority);
        // The saved hardAct flag is read back through unusableHardAct.
        Assert.True(a.stateDict["default"].actPartList[0].unusableHardAct);
        Assert.Equal("ft_sweet", a.stateDict["default"].featurePart.randomFeatureList[0]);
        ItemData b = ItemFactory.instance.getItemDataByName("皮球");
        Assert.Same(b, ItemFactory.instance.getItemData("item_ball"));
        Assert.True(b.canStack);
        Assert.Null(ItemFactory.instance.getItemData("item_none"));
    }
}
