/*
 * Validation contracts; IConfigNodeNamed adds read-only Name and Description to IsValid.
 */
namespace LORDALIX.XML
{
    public interface IConfigNodeValidation
    {
        bool IsValid { get; }
    }

    public interface IConfigNodeNamed : IConfigNodeValidation
    {
        string Name { get; }
        string Description { get; }
    }
}
