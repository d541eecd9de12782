/// <summary>
/// Exposes a read-only flag telling whether an implementer counts as a singleton object.
/// </summary>
internal interface ISingletonMonoBehaviour
{
    bool isSingletonObject{ get; }
}
