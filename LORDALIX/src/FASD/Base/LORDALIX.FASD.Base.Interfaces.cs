/*
 * Node contracts for configuration trees: IXmlNode links a node to its parent, the state and
 * translation nodes extend it, and validating elements reuse IConfigNodeValidation.
 */
using LORDALIX.XML;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public interface IStateContainerElement : IConfigNodeValidation
    {
        bool IsRequired { get; }

        List<string> GetRequiredTables();
    }

    public interface IStateNode : IXmlNode
    {
        LORDALIX.FASD.Base.cHealthCardPrerequisites Prerequisites { get; }
    }

    public interface ITranslationConfigNode : IXmlNode
    {
        Dictionary<string, ITranslatorObject> Translations { get; }
    }

    public interface ITranslatorObject : IConfigNodeValidation
    {
        string Name { get; set; }
    }

    public interface IXmlNode
    {
        IXmlNode ParentNode { get; }
    }
}
