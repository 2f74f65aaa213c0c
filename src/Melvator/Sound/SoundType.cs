/*
 * Classifies sounds as background music or effects; E_NONE_TYPE is -1 and E_END follows the last
 * type.
 */
namespace Melvator.Sound
{
    public enum SoundType
    {
        E_NONE_TYPE = -1,

        E_BGM_TYPE = 0,
        E_EFFECT_TYPE, 
        E_END
    }
}
