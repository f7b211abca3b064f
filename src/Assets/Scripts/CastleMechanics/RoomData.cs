/*
 * Holds the serializable state of one castle grid cell: its block type and material, weapon kind
 * and tier, interior and decoration with their tiers, joins to neighbours, grid position, upgrades
 * and weapon targeting priorities. Newtonsoft.Json saves it, skipping the live scene room and the
 * computed flags. Equality and hashing depend only on X and Y. The Clear methods each reset a
 * different subset of fields, and each first releases any inventory selection that points at this
 * cell.
 */
using System;
using Newtonsoft.Json;

namespace SiegeCastles
{
    /// <summary>
    /// An object that contains the data for a single room
    /// </summary>
    [Serializable]
    public class RoomData
    {
        /// <summary>
        /// Live scene object for this cell. It is left out of JSON, and every Clear method except
        /// ClearRoom sets it to null.
        /// </summary>
        [JsonIgnore]
        public CastleRoomBase Room;

        public RoomBlockType RoomBlockType;

        public TowerTopArmStatus ArmStatus;
        public int WeaponTier;

        public BlockMaterial BlockMaterial;

        public RoomInterior RoomInterior;
        public Decoration Decoration;

        /// <summary>
        /// The tier of the room's interior
        /// </summary>
        public int InteriorTier;
        /// <summary>
        /// The tier of the room's decoration
        /// </summary>
        public int DecorationTier;

        /// <summary>
        /// Derived from RoomInterior on each read, so it is never stored in JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsGarrison
        {
            get
            {
                return RoomInteriorExtensions.IsGarrison(RoomInterior);
            }
        }

        [JsonIgnore]
        public bool IsElement
        {
            get
            {
                return RoomInteriorExtensions.IsElement(RoomInterior);
            }
        }

        public bool JoinedToLeft;
        public bool JoinedToRight;

        public int Y;
        public int X;

        public int[] Upgrades;

        public string Name;

        /// <summary>
        /// TowerTop.InitializeWeaponPriorityData fills this with one entry per target the weapon
        /// can aim at.
        /// </summary>
        public WeaponPriorityData[] WeaponPriorityData;

        public InteriorUsageData InteriorUsageData;
        /// <summary>
        /// Linear search that returns the first entry whose target matches, or null when no entry
        /// does.
        /// </summary>
        public WeaponPriorityData GetWeaponPriorityData(WeaponTarget WeaponTarget)
        {
            foreach(WeaponPriorityData data in WeaponPriorityData)
            {
                if (data.WeaponTarget == WeaponTarget)
                    return data;
            }
            return null;
        }

        public RoomData(int y, int x, RoomBlockType roomBlockType)
        {
            Y = y;
            X = x;
            RoomBlockType = roomBlockType;
        }

        /// <summary>
        /// Newtonsoft.Json calls this during deserialization, matching the parameters to saved
        /// properties by name; it then fills the remaining public fields from the JSON.
        /// </summary>
        [JsonConstructor]
        public RoomData(int y, int x, RoomBlockType roomBlockType, BlockMaterial blockMaterial) : this(y, x, roomBlockType)
        {
            BlockMaterial = blockMaterial;
        }

        /// <summary>
        /// Builds the inventory key for the part of this cell named by type: the matching enum is
        /// cast to int as Type and paired with its tier. Blocks always use tier 0, and only weapons
        /// carry Upgrades and Name. For example, an interior at InteriorTier 2 yields Type
        /// (int)RoomInterior with Tier 2. Any other type gives a default identifier.
        /// </summary>
        public InventoryItemIdentifier GetInventoryItemIdentifier(InventoryItemType type)
        {
            switch (type)
            {
                case InventoryItemType.RoomBlockItem:
                    return new InventoryItemIdentifier()
                    {
                        Type = (int)BlockMaterial,
                        Tier = 0
                    };
                case InventoryItemType.InteriorItem:
                    return new InventoryItemIdentifier()
                    {
                        Type = (int)RoomInterior,
                        Tier = InteriorTier
                    };
                case InventoryItemType.WeaponItem:
                    return new InventoryItemIdentifier()
                    {
                        Type = (int)ArmStatus,
                        Tier = WeaponTier,
                        Upgrades = Upgrades,
                        Name = Name,
                    };
                case InventoryItemType.DecorationItem:
                    return new InventoryItemIdentifier()
                    {
                        Type = (int)Decoration,
                        Tier = DecorationTier,
                    };
                default:
                    return new InventoryItemIdentifier();
            }
        }

        /// <summary>
        /// Multi-line debug dump of most fields; Upgrades, Name and the priority and usage data are
        /// not included.
        /// </summary>
        public override string ToString()
        {
            string roomDataText = "";
            roomDataText += "RoomBlockType: " + RoomBlockType.ToString() + "\n";
            roomDataText += "ArmStatus: " + ArmStatus.ToString() + "\n";
            roomDataText += "WeaponTier: " + WeaponTier.ToString() + "\n";
            roomDataText += "BlockMaterial: " + BlockMaterial.ToString() + "\n";
            roomDataText += "RoomInterior: " + RoomInterior.ToString() + "\n";
            roomDataText += "Decoration: " + Decoration.ToString() + "\n";
            roomDataText += "InteriorTier: " + InteriorTier.ToString() + "\n";
            roomDataText += "DecorationTier: " + DecorationTier.ToString() + "\n";
            roomDataText += "JoinedToLeft: " + JoinedToLeft.ToString() + "\n";
            roomDataText += "JoinedToRight: " + JoinedToRight.ToString() + "\n";
            roomDataText += "Y: " + Y.ToString() + "\n";
            roomDataText += "X: " + X.ToString() + "\n";
            roomDataText += "IsGarrison: " + IsGarrison.ToString() + "\n";
            roomDataText += "IsElement: " + IsElement.ToString() + "\n";

            return roomDataText;
        }

        /// <summary>
        /// Objects of any other runtime type, including subclasses, never compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType()) return false;

            return this.Equals((RoomData)obj);
        }

        /// <summary>
        /// Two cells are equal when they share X and Y, whatever their contents.
        /// </summary>
        public bool Equals(RoomData other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        /// <summary>
        /// Matches Equals by using only X and Y; for example, X 3 and Y 2 hash to 23.
        /// </summary>
        public override int GetHashCode()
        {
            return X + 10 * Y;
        }


        /// <summary>
        /// Resets the cell to empty but keeps X, Y and WeaponPriorityData.
        /// </summary>
        public void Clear()
        {
            // Must run before Room is nulled, because ClearSelectedItems does nothing once Room is
            // null.
            ClearSelectedItems();

            RoomBlockType = RoomBlockType.Empty;
            Room = null;
            BlockMaterial = BlockMaterial.None;

            ArmStatus = TowerTopArmStatus.NotArmed;
            WeaponTier = 0;

            RoomInterior = RoomInterior.Empty;
            InteriorUsageData = null;
            Decoration = Decoration.Empty;

            InteriorTier = 0;
            DecorationTier = 0;

            JoinedToLeft = false;
            JoinedToRight = false;

            Upgrades = null;
            Name = null;
        }

        /// <summary>
        /// Empties the block, interior, decoration and joins, but keeps ArmStatus, WeaponTier,
        /// Upgrades and Name.
        /// </summary>
        public void ClearRetainWeapon()
        {
            ClearSelectedItems();

            RoomBlockType = RoomBlockType.Empty;
            Room = null;
            BlockMaterial = BlockMaterial.None;

            RoomInterior = RoomInterior.Empty;
            InteriorUsageData = null;
            InteriorTier = 0;
            Decoration = Decoration.Empty;
            DecorationTier = 0;

            JoinedToLeft = false;
            JoinedToRight = false;
        }

        /// <summary>
        /// Removes only the interior and its usage data; the block, weapon and decoration stay.
        /// </summary>
        public void ClearRoom()
        {
            ClearSelectedItems();
            RoomInterior = RoomInterior.Empty;
            InteriorUsageData = null;
            InteriorTier = 0;
        }

        /// <summary>
        /// Empties the block, weapon and joins, but keeps RoomInterior, InteriorUsageData,
        /// Decoration and their tiers.
        /// </summary>
        public void ClearRetainInteriorAndDecoration()
        {
            ClearSelectedItems();

            RoomBlockType = RoomBlockType.Empty;
            Room = null;
            BlockMaterial = BlockMaterial.None;

            ArmStatus = TowerTopArmStatus.NotArmed;
            WeaponTier = 0;

            JoinedToLeft = false;
            JoinedToRight = false;

            Upgrades = null;
            Name = null;
        }

        /// <summary>
        /// Walks every slot of the global InventoryController selection and nulls each one whose
        /// grid cell resolves to this exact object. It does nothing when Room is null or no
        /// controller exists.
        /// </summary>
        public void ClearSelectedItems()
        {
            if(Room != null)
            {
                if (InventoryController.InvController != null)
                {
                    for(int i = 0; i < InventoryController.InvController.SelectedItems.Length; ++i)
                    {
                        if (InventoryController.InvController.SelectedItems[i] != null)
                        {
                            CastleGridCell cell = InventoryController.InvController.SelectedItems[i].GridCell;
                            // == is a reference comparison here, since only Equals is overridden,
                            // so a different cell object at the same position does not match.
                            if (cell != null && cell.GetRoomData() == this)
                            {
                                InventoryController.InvController.SelectedItems[i] = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
