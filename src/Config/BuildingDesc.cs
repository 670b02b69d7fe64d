/*
 * Serializable data types that describe a building: its identity, its unlock requirements, its
 * current state index, and an ordered list of per-state settings. Each state carries cost, bonus,
 * upgrade timing and the visual elements to show. BuildingDesc.State indexes LevelsElements, so
 * the helpers here assume State lies inside that list. BuildingContainer only groups controllers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    public class BuildingContainer
    {
        public List<BuildingController> Items = new List<BuildingController>();
    }

    [System.Serializable]
    public class BuildingDesc
    {
        public string Guid;
        public string UnlockLevel;
        public int UnlockStage;        
        /// <summary>
        /// The range limits editing in the inspector only; code can assign any value.
        /// GetBuildingLevel throws ArgumentOutOfRangeException when State is negative or not below
        /// LevelsElements.Count.
        /// </summary>
        [Range(0, 10)]
        public int State;

        public List<BuildingState> LevelsElements;

        public BuildingState GetBuildingLevel()
        {
            return LevelsElements[State];
        }

        /// <summary>
        /// With four states (indices 0–3) this is true only at State 3. An empty list gives Count -
        /// 1 = -1, which State matches only if it was set to -1.
        /// </summary>
        public bool IsLastState()
        {
            return State == LevelsElements.Count - 1;
        }

        /// <summary>
        /// Returns the index of the final state, not a count; an empty list yields -1.
        /// </summary>
        public int LastStateNumber()
        {
            return LevelsElements.Count - 1;
        }
    }

    [System.Serializable]
    public class BuildingState
    {
        /// <summary>
        /// The private fields are serialized for the inspector and reached through the properties
        /// below, which read and write them without checks.
        /// </summary>
        [SerializeField] 
        private bool m_isAutoUpgradeState;
        [SerializeField]
        private float m_upgradeDelay;
        [SerializeField]
        private CurrencyType m_currencyType;
        [SerializeField]
        private StateBuildingType m_stateBuildingType;
    
        [SerializeField]
        private int m_currencyAmount;
        [SerializeField]
        private int m_bonusAmount;
        [SerializeField]
        private int m_coinValueLevelUp;
        /// <summary>
        /// Bonus currency starts as Coin; every other field starts at its type default.
        /// </summary>
        [SerializeField]
        private CurrencyType m_bonusType = CurrencyType.Coin;
        
        /// <summary>
        /// The visual pieces shown for this state, each described by a BuildingElement.
        /// </summary>
        public List<BuildingElement> Elements = new List<BuildingElement>();

        public enum StateBuildingType
        {
            Shield, Build
        }

        #region Getters and Setters
        public CurrencyType CurrencyType
        {
            get { return m_currencyType; }
            set { m_currencyType = value; }
        }

        public int CurrencyAmount
        {
            get { return m_currencyAmount; }
            set { m_currencyAmount = value; }
        }
        
        public int CoinValueLevelUp
        {
            get { return m_coinValueLevelUp; }
            set { m_coinValueLevelUp = value; }
        }

        public StateBuildingType StateType
        {
            get { return m_stateBuildingType; }
            set { m_stateBuildingType = value; }
        }

        public CurrencyType BonusType
        {
            get { return m_bonusType; }
            set { m_bonusType = value; }
        }

        public float UpgradeDelay
        {
            get { return m_upgradeDelay; }
            set { m_upgradeDelay = value; }
        }

        public bool IsAutoUpgradeState
        {
            get { return m_isAutoUpgradeState; }
            set { m_isAutoUpgradeState = value; }
        }

        public int BonusAmount
        {
            get { return m_bonusAmount; }
            set { m_bonusAmount = value; }
        }
        #endregion
    }

    [System.Serializable]
    public class BuildingElement
    {
        public string Path;
        public string AssetPath;
        public Vector3 LocalPosition;
        public Vector3 LocalRotation;
        public Vector2 SizeDelta;
        public Vector3 Scale;
        /// <summary>
        /// New elements are images unless Type is changed.
        /// </summary>
        public ElementType Type = ElementType.Image;
        public Color Color;
    }
}
