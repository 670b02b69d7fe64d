/// <summary>
/// Callback type taking one event key string and returning nothing.
/// </summary>
public delegate void PellaRaCALListener(string eventKey);
