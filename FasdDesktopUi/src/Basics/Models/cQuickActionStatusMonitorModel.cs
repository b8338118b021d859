/*
 * Models the progress display of one quick action run as a tree of steps, each raising
 * PropertyChanged whenever its Status is assigned so bound views refresh. Static helpers walk the
 * tree recursively to set the status of matching steps, cancel steps still Working, or give every
 * step one status. The model also carries the action's definition, its parameters and a delegate
 * that runs the action with a cancellation token and optional parameter values.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdCockpitBase.Models;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace FasdDesktopUi.Basics.Models
{
    public class cQuickActionStatusMonitorModel
    {
        public bool RequiresUserPermission { get; set; }

        public cFasdQuickAction QuickActionDefinition { get; set; }

        public string ActionName { get; set; }

        public List<cQuickActionStep> ActionSteps { get; set; }

        public class cQuickActionStep : INotifyPropertyChanged
        {
            /// <summary>
            /// SetQuickActionStepStatuses matches steps on this type together with QuickActionName,
            /// so several steps of one action can be told apart by their type.
            /// </summary>
            public enum enumActionStepType
            {
                main,
                connectingToClient,
                waitingForUserAcceptance,
                running,
                finished
            }

            private enumQuickActionRevisionStatus status;
            public enumQuickActionRevisionStatus Status
            {
                get => status;
                // The event fires on every assignment, even when the value is unchanged.
                set
                {
                    status = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
                }
            }

            public string DisplayName { get; private set; }
            public string QuickActionName { get; private set; }
            public enumActionStepType StepType { get; private set; }

            /// <summary>
            /// May be null; every helper checks for null or empty before it descends.
            /// </summary>
            public List<cQuickActionStep> SubSteps { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            public cQuickActionStep(string displayName, string quickActionName, enumActionStepType stepType)
            {
                DisplayName = displayName;
                QuickActionName = quickActionName;
                StepType = stepType;
            }

            /// <summary>
            /// Sets the status of all steps of the given quick action and type, including those in sub steps.
            /// </summary>
            public static void SetQuickActionStepStatuses(List<cQuickActionStep> actionSteps, string quickActionName, enumActionStepType type, enumQuickActionRevisionStatus status = enumQuickActionRevisionStatus.Finished)
            {
                try
                {
                    foreach (cQuickActionStep actionStep in actionSteps)
                    {
                        // Both type and name must match. A null list, or a step whose
                        // QuickActionName is null, throws here. The catch logs it, and the steps
                        // after the failing one keep their old status.
                        if (actionStep.StepType.Equals(type) && actionStep.QuickActionName.Equals(quickActionName))
                        {
                            actionStep.Status = status;
                        }

                        // The recursion runs whether or not the parent matched, so a matching sub
                        // step under a non-matching parent is still updated.
                        if (actionStep.SubSteps?.Count > 0)
                        {
                            SetQuickActionStepStatuses(actionStep.SubSteps, quickActionName, type, status);
                        }
                    }
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex, LogLevels.Fatal);
                }
            }

            /// <summary>
            /// Only Working steps become Canceled, so Finished steps and steps with any other
            /// status keep their result. A null or empty list does nothing, which is why the
            /// recursive call below passes SubSteps without checking it.
            /// </summary>
            public static void CancelRemainingQuickActionSteps(List<cQuickActionStep> actionSteps)
            {
                try
                {
                    if (actionSteps?.Count > 0)
                    {
                        foreach (cQuickActionStep actionStep in actionSteps)
                        {
                            if (actionStep.Status == enumQuickActionRevisionStatus.Working)
                            {
                                actionStep.Status = enumQuickActionRevisionStatus.Canceled;
                            }

                            CancelRemainingQuickActionSteps(actionStep.SubSteps);
                        }
                    }
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex, LogLevels.Fatal);
                }
            }


            /// <summary>
            /// Unlike SetQuickActionStepStatuses, this applies no filter: every step at every depth
            /// gets the status, which is Working by default.
            /// </summary>
            internal static void SetAllQuickActionStepStatuses(List<cQuickActionStep> actionSteps, enumQuickActionRevisionStatus status = enumQuickActionRevisionStatus.Working)
            {
                try
                {
                    foreach (cQuickActionStep actionStep in actionSteps)
                    {
                        actionStep.Status = status;
                        if (actionStep.SubSteps?.Count > 0)
                            SetAllQuickActionStepStatuses(actionStep.SubSteps, status);
                    }
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex, LogLevels.Fatal);
                }
            }
        }

        /// <summary>
        /// The delegate's parameters are keyed by cAdjustableParameter, while QuickActionParameters
        /// below is keyed by string.
        /// </summary>
        public delegate Task<List<object>> RunQuickActionDelegate(CancellationToken token, Dictionary<cAdjustableParameter, object> ParameterDictionary = null);
        public RunQuickActionDelegate RunQuickAction { get; set; }

        public Dictionary<string, cAdjustableParameter> QuickActionParameters { get; set; }
    }
}
