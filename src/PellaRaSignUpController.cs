/// <summary>
/// Callback receiving a result code, sign-up data and an error string.
/// </summary>
public delegate void PellaRaSignUpSceneCallback(RaveCallbackResult result, PellaRaSignUpData signUpData, string error);
