/*
 * Tests SkywurstVoidRecovery.RecoverFallenItems on items placed far below the spawn. Items must
 * move to a grid beside the spawn once scene settings exist, and must be skipped when held, when
 * they have no body or when only a part fell. A belt item must stay, a backpack must move with
 * what it holds, and parts, contents and dependant bodies must move by one shared offset.
 */
using FistVR;
using Skywurst;
using UnityEngine;
using Xunit;

public class RecoveryTests : Scene
{
    readonly SkywurstVoidRecovery recovery;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own recovery object, with
    /// a spawn at the origin.
    /// </summary>
    public RecoveryTests()
    {
        recovery = new GameObject("Recovery").AddComponent<SkywurstVoidRecovery>();
        recovery.SpawnPoint = new GameObject("Spawn").transform;
    }

    /// <summary>
    /// The parent is set before the position, so the height is a world height. The collider is 2
    /// tall, so its lowest point is the height minus 1, and the downward velocity lets the tests
    /// see that it is cleared.
    /// </summary>
    static FVRPhysicalObject Item(float height, Transform parent = null, bool body = true)
    {
        var item = new GameObject("Item");
        item.transform.parent = parent;
        item.transform.position = new Vector3(2f, height, 3f);
        if (body) item.AddComponent<Rigidbody>().velocity = new Vector3(0f, -10f, 0f);
        item.AddComponent<Collider>().size = new Vector3(0.5f, 2f, 0.5f);
        return item.AddComponent<FVRPhysicalObject>();
    }

    static void Slot(FVRPhysicalObject item, FVRQuickBeltSlot slot)
    {
        item.QuickbeltSlot = slot;
        slot.CurObject = item;
    }

    [Fact]
    public void Fallen_items_return_to_the_grid_beside_the_spawn_once_settings_exist()
    {
        var items = new[] { Item(-30f), Item(-40f) };
        Seconds(1);
        Assert.Equal(-30f, items[0].transform.position.y);
        GM.CurrentSceneSettings = new GameObject("Settings").AddComponent<FVRSceneSettings>();
        Seconds(1);
        for (int slot = 0; slot < 2; slot++)
        {
            // Slot 0 expects x -0.65 and slot 1 expects x 0. A bounds minimum of 0.15 with a
            // half-height of 1 means each item's y ends at 1.15.
            Assert.Equal((slot - 1) * 0.65f, items[slot].transform.position.x, 3);
            Assert.Equal(1.25f, items[slot].transform.position.z, 3);
            Assert.Equal(0.15f, items[slot].GetComponent<Collider>().bounds.min.y, 3);
            Assert.Equal(Vector3.zero, items[slot].GetComponent<Rigidbody>().velocity);
        }
    }

    [Fact]
    public void Nothing_moves_while_a_part_is_held_without_a_body_or_when_only_a_part_fell()
    {
        // There are three cases here: a held child of a fallen item, a fallen item with no
        // Rigidbody, and a fallen child whose parent stands at 5.
        Item(-30f, Item(-30f).transform).IsHeld = true;
        Item(-30f, body: false);
        Item(-30f, Item(5f).transform);
        Assert.Equal(0, recovery.RecoverFallenItems());
    }

    [Fact]
    public void A_belt_item_stays_but_a_backpack_moves_with_what_its_slots_hold()
    {
        var beltItem = Item(-30f);
        Slot(beltItem, new GameObject("Belt slot").AddComponent<FVRQuickBeltSlot>());
        var backpack = Item(-30f);
        var pouch = new GameObject("Pouch").AddComponent<FVRQuickBeltSlot>();
        pouch.transform.parent = backpack.transform;
        backpack.Slots = new[] { pouch };
        var stored = Item(-31f);
        Slot(stored, pouch);
        Assert.Equal(1, recovery.RecoverFallenItems());
        Assert.Equal(-30f, beltItem.transform.position.y);
        // The pouch's item started 1 below the backpack (-31 against -30) and must keep that gap.
        Assert.Equal(backpack.transform.position.y - 1f, stored.transform.position.y, 3);
    }

    [Fact]
    public void Child_parts_contents_and_dependant_bodies_move_once_by_the_same_offset()
    {
        var gun = Item(-30f);
        var part = Item(-30.5f, gun.transform, body: false);
        var magazine = Item(-29f);
        gun.GetContainedObjects().Add(magazine);
        var strap = new GameObject("Strap").AddComponent<Rigidbody>();
        strap.position = new Vector3(0f, -32f, 0f);
        gun.DependantRBs = new[] { strap };
        Assert.Equal(1, recovery.RecoverFallenItems());
        float offset = gun.transform.position.y + 30f;
        Assert.Equal(offset - 30.5f, part.transform.position.y, 3);
        Assert.Equal(offset - 29f, magazine.transform.position.y, 3);
        Assert.Equal(offset - 32f, strap.position.y, 3);
    }
}
