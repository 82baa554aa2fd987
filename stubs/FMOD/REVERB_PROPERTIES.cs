// Stand-in for the FMOD wrapper's REVERB_PROPERTIES: here only which preset of the loaded projects is meant.
namespace FMOD
{
	public struct REVERB_PROPERTIES
	{
		/// <summary>Index of the preset among the loaded presets; -1 for none.</summary>
		public int Environment;
	}
}
