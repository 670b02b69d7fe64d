/// <summary>
/// The sign-up scene's result data handed to a PellaRaSignUpSceneCallback. Nothing reads its content.
/// </summary>
public class PellaRaSignUpData
{
}
