/*
 * Status enums in which many members are aliases that share one value, so several spellings of the
 * same status map to one number and compare equal. Because of this, ToString on a shared value may
 * return any one of its names.
 */
namespace FasdCockpitBase.Models
{
    /// <summary>
    /// The base values run from -1 (unknown) to 4 (Cancel), so Warning and UserCanceled both equal
    /// Cancel.
    /// </summary>
    public enum enumQuickActionSuccess { unknown=-1, finished=0, successfull=1, error=2, Success=successfull, NoOutput=finished, Unknown = unknown, Undefined = unknown, ResultOk = successfull, SUCCESS = successfull, ExecutionError = error, Failed = error, PartiallySucceeded = 3, PARTIAL_SUCCESS = PartiallySucceeded, Erfolgreich_mit_Fehlern = PartiallySucceeded, Cancel = 4, UserCanceled = Cancel, Warning = Cancel }
    public enum enumQuickActionRevisionStatus { unknown=0, inProgress=1, finishedSuccessfull=2, finishedWithError=3, canceled=4, Unknown = unknown, InProgress = inProgress, inprogress = inProgress, Working = inProgress, Running = inProgress, Finished = finishedSuccessfull, FinishedSuccessfull = finishedSuccessfull, finishedSuccessfully = finishedSuccessfull, Success = finishedSuccessfull, FinishedWithError = finishedWithError, Failed = finishedWithError, Canceled = canceled, Cancelled = canceled, Aborted = canceled }
    public enum enumAgentScriptType { computer = 1, user = 2, Powershell = 3, Query = computer, Action = user }    
}
