/*
 * Two cloud data-center regions; Europe is the default value 0.
 */
namespace Privevex.Noah.ExternalComponents.Model
{
    public enum NoahMobileCloudDataCenter { Europe, America }
}
