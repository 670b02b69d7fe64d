using System;
using Config;

// Инфо-данные об здании на уровне.
[Serializable]
public class BuildingElementDesc
{ 
	public BuildingElementEnum BuildingElementType;		// Какого вида
	/// <summary>
	/// Cost of building the element, in resource or time.
	/// </summary>
	public int CostValue;									// Сколько ресурса/времени тратится на постройку
	public int CoinValue;									// Сколько отдает монет при постройке
	public int CoinValueReward;								// Сколько дает награды, если все раздали
}
