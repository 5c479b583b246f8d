/*
 * Names the STM platform variants; the members take implicit values 0 to 4 in listed order.
 */
namespace IglaLib
{
    public enum StmPlatformType
    {
        F103_64,
        F103_128,
        F105_128,
        F072_64,
        F413,
    }
}
