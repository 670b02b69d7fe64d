// Stands in for the Rave SDK's Big Fish scene pack callback: what the sign-up / log-in and account-info
// scenes answer (the result, the sign-up form's data if any, and an error text).
public delegate void BigFishSignUpSceneCallback(RaveCallbackResult result, BigFishSignUpData signUpData, string error);
