// Stands in for the Rave SDK's Big Fish scene pack sign-up data: what the player filled in on the sign-up
// form. The stand-in scenes have no form, so they pass null; the game never reads it.
public class BigFishSignUpData
{
}
