/*
 * Service that tracks the game's width, height and ratio and the current resolution. It offers
 * native, pixel-perfect, same-ratio stretched and fully stretched resolutions, which can be
 * selected, saved and restored. Listeners subscribe to OnGameResolutionChanged.
 */
using Cyrotor.Unity.Framework;

public interface IGameResolutionService : IService
{
    event OnGameResolutionChangedEventHandler OnGameResolutionChanged;

    float GameWidth { get; }

    float GameHeight { get; }

    float GameRatio { get; }

    GameResolution CurrentResolution { get; }

    GameResolution NativeResolution { get; }

    GameResolution BestPixelPerfectResolution { get; }

    GameResolution BestStrechedSameRatioResolution { get; }

    GameResolution FullStrechedResolution { get; }

    void RestoreSavedGameResolution();

    void SaveCurrentGameResolution();

    /// <summary>
    /// Takes a GameResolutionType, whose members match the four resolution properties above.
    /// </summary>
    void SetGameResolutionType(GameResolutionType resolutionType);

    void SetBestPixelPerfectResolution();

    void SetBestStrechedSameRatioResolution();

    void SetFullStrechedResolution();
}
