/*
 * Supplies a target Transform and reports whether a currency exists.
 */
using UnityEngine;

public interface IResourceEndPosition
{
	Transform GetResourceEndGameObject();
	bool IsCurrencyExist(CurrencyType type);
}
