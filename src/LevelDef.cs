using System;

/// <summary>
/// One stage of one level ("15-1", 2). Compared by value: it keys the rewards and types
/// dictionaries of LevelsControllerEngine and is looked up in LevelsHighlighter's lists.
/// </summary>
[Serializable]
public struct LevelDef : IEquatable<LevelDef>
{
    public string Id;
    public int Stage;

    public bool Equals(LevelDef other)
    {
        return string.Equals(Id, other.Id) && Stage == other.Stage;
    }

    public override bool Equals(object obj)
    {
        return obj is LevelDef && Equals((LevelDef)obj);
    }

    public override int GetHashCode()
    {
        return ((Id != null ? Id.GetHashCode() : 0) * 397) ^ Stage;
    }

    public override string ToString()
    {
        return Id + "_" + Stage;
    }
}
