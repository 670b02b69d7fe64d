/*
 * BlackSmith and Bear types with Unknown as zero default.
 */
using UnityEngine;

public enum ManufacturerType
{
	Unknown,
	BlackSmith,
	Bear
}
