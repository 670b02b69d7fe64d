/*
 * Holds a Container from Config and a flag named AllowInit.
 */
using Config;

public class LevelsControllerConfig
{
    public Container Container;
    public bool AllowInit;
}
