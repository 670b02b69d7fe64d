/*
 * Component holding a tagged price list and a target price. When the serialized list is null or
 * empty, Prices loads it from game data on first read and caches it in the field.
 */
using System.Collections.Generic;
using UnityEngine;

public class PriceContainer : MonoBehaviour
{
    [SerializeField] string m_tag;
    [SerializeField] List<Price> m_prices;
    [SerializeField] Price m_target;

    public string Tag { get { return this.m_tag; } }
    public List<Price> Prices
    {
        get
        {
            if (this.m_prices == null || this.m_prices.Count == 0)
            {
                var name = GetComponent<FsmObject>().Name;
                // Lookup key is the FsmObject name, an underscore, then the tag; for example, name
                // Shop and tag Gold give Shop_Gold.
                var configName = string.Format("{0}_{1}", name, this.m_tag);
                this.m_prices = GameData.Instanse.QuestsPrices.Find(data => data.Key == configName).Prices;
            }
            return this.m_prices;
        }
    }

    public Price Target { get { return this.m_target; } }


}
