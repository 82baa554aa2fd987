/// <summary>
/// Project type for the Cyrotor localization manager.
/// </summary>
[System.Serializable]
public class LocalizationManager : Cyrotor.Unity.Localization.LocalizationManager
{}
