namespace FasdCockpitBase.Models
{
    public enum enumQuickActionSuccess { unknown=-1, finished=0, successfull=1, error=2, Success=successfull, NoOutput=finished }
    public enum enumQuickActionRevisionStatus { unknown=0, inProgress=1, finishedSuccessfull=2, finishedWithError=3, canceled=4 }
    public enum enumAgentScriptType { computer = 1, user = 2, Powershell = 3 }    
}
