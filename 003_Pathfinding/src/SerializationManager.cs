/// <summary>
/// Project type for the Cyrotor serialization manager.
/// </summary>
[System.Serializable]
public class SerializationManager : Cyrotor.Unity.Serialization.SerializationManager
{}
