/// <summary>
/// Exposes a single read-only description string.
/// </summary>
public interface IDescriptionFeatureProvider
{
    string Description { get; }
}
