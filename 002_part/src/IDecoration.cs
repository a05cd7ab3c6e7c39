/// <summary>
/// A part of a shop decoration that follows whether the decoration is worn or placed.
/// </summary>
public interface IDecoration {
    void SetDecoration(bool value);
}
