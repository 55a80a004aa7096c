namespace ProgrammerInterface
{
    /// <summary>
    /// Marks the payload of a programming unit. CodesysHelper picks the objects whose payload
    /// implements this interface as programming units.
    /// </summary>
    public interface IProgrammerDefinition
    {
    }
}
