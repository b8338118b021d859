/*
 * Status and type enumerations for agent updates, agent tasks, revisions and scripts, where every
 * member carries an explicit numeric value.
 */
namespace LORDALIX.FASD.Cockpit.Communication
{
    public enum enumAgentActualizeStatus
    {
        Unknown = -1,
        New = 1,
        InProcess = 2,
        Finishing = 3,
        FinishedByTimeOut = 4,
        Finished = 5
    }

    public enum enumAgentTaskStatus
    {
        Unknown = -1,
        ConnectingToClient = 1,
        Finished = 2,
        WaitingForUserAcceptance = 3,
        Running = 4,
        Canceling = 5,
        Canceled = 6,
        /// <summary>
        /// Alias of Canceled, so both names parse to 6 and a stored 6 cannot tell them apart.
        /// </summary>
        CanceledByUser = Canceled,
        DownloadingScript = 7
    }

    public enum enumRevisionStatus
    {
        Success = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4,
        Created = 5
    }

    public enum enumScriptType
    {
        systemContext = 1,

        userContext = 2
    }
}
