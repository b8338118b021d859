/*
 * Gathers the computations, referencable states and named parameters that apply to a node by
 * walking its ParentNode chain up to the root and merging each IStateNode's Prerequisites along
 * the way. Each cHealthCardPrerequisites instance holds one node's own dictionaries, and the
 * static Get methods combine them across levels. For computations and states the entry nearest the
 * root wins a key clash, while for named parameters the nearest node wins. Errors are logged and
 * whatever was gathered before the failure is returned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using LORDALIX.Logging;


namespace LORDALIX.FASD.Base
{
    public class cHealthCardPrerequisites
    {
        /// <summary>
        /// The getter is protected, so outside code can only assign this; the static
        /// GetNamedParameters in this class reads it.
        /// </summary>
        public Dictionary<string, cHealthCardNamedParameter> NamedParameters { protected get; set; } = new Dictionary<string, cHealthCardNamedParameter>();

        public Dictionary<string, cHealthCardComputationBase> Computations { get; set; } = new Dictionary<string, cHealthCardComputationBase>();

        public Dictionary<string, ITranslatorObject> Translations { get; set; } = new Dictionary<string, ITranslatorObject>();

        public Dictionary<string, cHealthCardStateBase> ReferencableStates { protected get; set; } = new Dictionary<string, cHealthCardStateBase>();

        public cHealthCardPrerequisites(IXmlNode ParentNode)
        {
            this.ParentNode = ParentNode;
        }
        public IXmlNode ParentNode;

        public static Dictionary<string, cHealthCardComputationBase> GetComputations(IXmlNode CurrentStateNode)
        {
            Dictionary<string, cHealthCardComputationBase> result = new Dictionary<string, cHealthCardComputationBase>();
            try
            {
                // A null node ends the recursion, so the ParentNode chain must end in null for
                // these methods to return.
                if (CurrentStateNode == null)
                    return result;

                // The parent's result is built before this node's entries are added, so
                // ContainsKey skips any nearer entry with the same key: root {X:a} with child
                // {X:b} gives X:a for the child.
                result = GetComputations(CurrentStateNode.ParentNode);
                if (CurrentStateNode is IStateNode)
                {
                    cHealthCardPrerequisites Prerequisites = (CurrentStateNode as IStateNode).Prerequisites;
                    foreach (KeyValuePair<string, cHealthCardComputationBase> Computation in Prerequisites.Computations)
                    {
                        if (!result.ContainsKey(Computation.Key))
                            result.Add(Computation.Key, Computation.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null Prerequisites throws at the foreach; result still holds the parent's
                // entries, which were assigned before the throw.
                cLogManager.LogException(ex, LogLevels.logERROR, MethodBase.GetCurrentMethod().Name);
            }
            return result;
        }

        public static Dictionary<string, cHealthCardStateBase> GetReferencableStates(IXmlNode CurrentStateNode)
        {
            Dictionary<string, cHealthCardStateBase> result = new Dictionary<string, cHealthCardStateBase>();
            try
            {
                if (CurrentStateNode == null)
                    return result;

                // Same order as GetComputations: ancestors are merged first, so the entry nearest
                // the root wins a duplicate key.
                result = GetReferencableStates(CurrentStateNode.ParentNode);
                if (CurrentStateNode is IStateNode)
                {
                    cHealthCardPrerequisites Prerequisites = (CurrentStateNode as IStateNode).Prerequisites;
                    foreach (KeyValuePair<string, cHealthCardStateBase> ReferencableState in Prerequisites.ReferencableStates)
                    {
                        if (!result.ContainsKey(ReferencableState.Key))
                            result.Add(ReferencableState.Key, ReferencableState.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR, MethodBase.GetCurrentMethod().Name);
            }
            return result;
        }

        public static Dictionary<string, cHealthCardNamedParameter> GetNamedParameters(IXmlNode CurrentStateNode)
        {
            Dictionary<string, cHealthCardNamedParameter> NamedParameters = new Dictionary<string, cHealthCardNamedParameter>();
            try
            {
                if (CurrentStateNode == null)
                    return NamedParameters;

                // This node's entries go in before the parent's, the reverse of the other two
                // methods: root {X:a} with child {X:b} gives X:b here.
                if (CurrentStateNode is IStateNode)
                {
                    cHealthCardPrerequisites Prerequisites = (CurrentStateNode as IStateNode).Prerequisites;
                    foreach (KeyValuePair<string, cHealthCardNamedParameter> NamedParameter in Prerequisites.NamedParameters)
                    {
                        if (!NamedParameters.ContainsKey(NamedParameter.Key))
                            NamedParameters.Add(NamedParameter.Key, NamedParameter.Value);
                    }
                }

                foreach (KeyValuePair<string, cHealthCardNamedParameter> nP in GetNamedParameters(CurrentStateNode.ParentNode))
                {
                    if (!NamedParameters.ContainsKey(nP.Key))
                        NamedParameters.Add(nP.Key, nP.Value);
                }
            }
            catch (Exception ex)
            {
                // A throw while reading this node's Prerequisites happens before the parent merge,
                // so the result can be empty even when ancestors hold parameters.
                cLogManager.LogException(ex, LogLevels.logERROR, MethodBase.GetCurrentMethod().Name);
            }
            return NamedParameters;
        }
}

    public class cValueAddress
    {
        public string ValueTable { get; set; }
        public string ValueColumn { get; set; }
        public int DayIndex { get; set; }
    }


}
