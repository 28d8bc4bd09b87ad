/// <summary>
/// A round opens waiting for the first tap, so WaittingStart comes first.
/// </summary>
public enum GameSate
{
    WaittingStart,
    WaittingInput,
    ProcessingInput,
    Pause,
    GameOver
}
