/*
 * Applies building settings from the cached "Buildings" config to every BuildingController in the
 * scene. MapManager is a lazily created singleton that takes its Container from ConfigsCache once,
 * in its constructor. Load builds keys of the form Buildings/Building_<Guid>/<key> and writes the
 * unlock level, the start state and each state's fields into the controller's BuildingDesc.
 * Destroy drops the instance so the next access fetches the container again. PieceTypeValue is a
 * Container value that parses piece types from abbreviated text.
 */
using System.Linq;
using UnityEngine;
using Sellevo.Core;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

namespace Config
{
    public class MapManager
    {
        static MapManager s_instance;
        
        private Container m_data;
        
        private MapManager()
        {
            // Fetched once per instance. A new instance after Destroy gets whatever ConfigsCache
            // holds, which is the stored container unless the cache was cleared.
            m_data = ConfigsCache.Instance.GetConfigData("Buildings");
        }

        public static MapManager Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new MapManager();

                return s_instance;
            }
        }

        public void SaveConfig()
        {
            Save();
        }

        public void LoadConfig()
        {
            Load();
        }
        
        /// <summary>
        /// Example: Guid "abc" and key "State_2/UpgradeDelay" give
        /// "Buildings/Building_abc/State_2/UpgradeDelay".
        /// </summary>
        private string GetBuildingKey(BuildingController building, string key)
        {
            var result = new System.Text.StringBuilder();
            result.Append("Buildings/Building_");
            result.Append(building.Desc.Guid);
            result.Append("/");
            result.Append(key);
            return result.ToString();
        }
        
        /// <summary>
        /// Writes two log messages and nothing else; SaveConfig calls it.
        /// </summary>
        public void Save()
        {
            Logger.Log("Saving...");
            Logger.Log("Allowed only in UNITY_EDITOR!");
        }

        public void Load()
        {
            // FindObjectsOfType returns only active loaded objects, so inactive buildings are not
            // updated.
            var buildings = Object.FindObjectsOfType<BuildingController>().ToList();

            foreach (var building in buildings)
            {
                // Buildings without an UnlockLevel entry keep their scene values; once that key
                // exists, the remaining keys are read without further checks.
                if (!m_data.IsValueExists(GetBuildingKey(building, "UnlockLevel")))
                    continue;
                    
                building.Desc.UnlockLevel = m_data.GetValue<string>(GetBuildingKey(building ,"UnlockLevel"));
                // The config key is StartState, but it sets the current State index.
                building.Desc.State = m_data.GetValue<int>(GetBuildingKey(building, "StartState"));
                // Only states already in LevelsElements are filled. Config entries for higher
                // indices are ignored, and the list is not resized.
                for (int i = 0; i < building.Desc.LevelsElements.Count; i++)
                {
                    BuildingState currentState = building.Desc.LevelsElements[i];
                    currentState.IsAutoUpgradeState = m_data.GetValue<bool>(GetBuildingKey(building, "State_" + i + "/IsAutoUpgradeState"));
                    currentState.UpgradeDelay = m_data.GetValue<float>(GetBuildingKey(building, "State_" + i + "/UpgradeDelay"));
                    var typeString = m_data.GetValue<string>(GetBuildingKey(building, "State_" + i + "/CurrencyType"));
                    // Enum.Parse throws if the stored name is missing or unknown; nothing here
                    // catches it, so Load stops for the remaining buildings.
                    currentState.CurrencyType = (CurrencyType)System.Enum.Parse(typeof(CurrencyType), typeString);
                    var typeStateString = m_data.GetValue<string>(GetBuildingKey(building, "State_" + i + "/StateType"));
                    currentState.StateType = (BuildingState.StateBuildingType)System.Enum.Parse(typeof(BuildingState.StateBuildingType), typeStateString);
                    // Read as ObscuredInt and converted to int on assignment.
                    currentState.CurrencyAmount = m_data.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(GetBuildingKey(building, "State_" + i + "/CurrencyAmount"));
                    var typeBonusString = m_data.GetValue<string>(GetBuildingKey(building, "State_" + i + "/BonusType"));
                    currentState.BonusType =  (CurrencyType)System.Enum.Parse(typeof(CurrencyType), typeBonusString);
                    currentState.BonusAmount = m_data.GetValue<int>(GetBuildingKey(building, "State_" + i + "/BonusAmount"));
                    currentState.CoinValueLevelUp = m_data.GetValue<int>(GetBuildingKey(building, "State_" + i + "/CoinValueLevelUp"));
                }
            }
        }

        public static void Destroy()
        {
            s_instance = null;
        }
    }
    
    public class PieceTypeValue : Value<PieceType>
    {
        public override void Deserialize(string text)
        {
            // The abbreviation is expanded first, and the full name is then matched against
            // PieceType ignoring case.
            string name = PieceTypeUtils.RestorePieceNameFromAbbreviation(text);
            m_value = (PieceType) System.Enum.Parse(System.Type.GetType("PieceType"), name, true);
        }
    }
}
