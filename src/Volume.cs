/*
 * Concrete volume record; all its fields come from VolumeBase.
 */
namespace HPSF_Resource
{
    public class Volume : HPSF_Resource.VolumeBase
    {
    }
}
