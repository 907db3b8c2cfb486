/*
 * Backs the alarm acknowledgement form, where the user picks a reason from a fixed list and may
 * toggle SuppressAnalysis. SaveCommand then sends an aknowledgeAlarm mutation for the alarm id
 * given to the constructor and raises Saved when the server reports no errors.
 */
using analytic.WPF.GraphQL;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using GraphQL;
using GraphQL.Client.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
    public class QuittierenViewModel: BindableBase
    {
        private readonly int alarmId;

        private string ackReason;
        /// <summary>
        /// Starts as true, so analysis is suppressed unless the user clears it.
        /// </summary>
        private bool suppressAnalysis = true;

        /// <summary>
        /// Fixed list set once in the constructor; AckReason holds the chosen entry.
        /// </summary>
        public List<string> Reasons { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }


        public QuittierenViewModel(int alarmId)
        {
            this.alarmId = alarmId;
            Reasons = new List<string>
            {
                "Неисправность Иу",
                "Недостоверный замер",
                "Сбой показаний ТМС",
                "Ошибочно добавлена в ВСП"
            };     
            SaveCommand = new DelegateCommand(Save);
        }

        /// <summary>
        /// Bound directly as the command action, so it is async void and its own try/catch must
        /// handle every failure. A null, empty or whitespace reason shows a warning and sends
        /// nothing.
        /// </summary>
        private async void Save()
        {
            if (string.IsNullOrWhiteSpace(ackReason))
            {
                DXMessageBox.Show(
                    "Не выбрана причина квитирования.",
                    "Квитирование",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return;
            }
            try
            {
                var graphQL = GraphQLClientFactory.Create();
                var request = new GraphQLRequest
                {
                    Query = @"
                        mutation AknowledgeAlarm($alarmId: Int!, $reason: String!, $suppress: Boolean!) {
                            aknowledgeAlarm(alarmId: $alarmId, reason: $reason, suppress: $suppress) {
                            success
                          }
                        }",
                     Variables = new
                     {
                         alarmId = alarmId,
                         reason = ackReason,
                         suppress = suppressAnalysis
                     }
                };

                // QuittierenResponse has no members, so success is judged only by the absence of
                // GraphQL errors.
                GraphQLResponse<QuittierenResponse> response = await graphQL.SendQueryAsync<QuittierenResponse>(request);

                if (response.Errors != null && response.Errors.Any())
                {
                    MessageBox.Show(
                        GraphQLErrors.Describe(response.Errors),
                        "Ошибка GraphQL (квитирование алармы)");

                    return;
                }

                Saved?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.ToString(),
                    "Произошла ошибка во время кивтирования алармы");
            }
        }

        /// <summary>
        /// Raised only after an error-free reply, and never after a validation failure, GraphQL
        /// errors or an exception.
        /// </summary>
        public event Action Saved;

        /// <summary>
        /// Both setters raise PropertyChanged on every assignment, even when the value has not
        /// changed.
        /// </summary>
        public string AckReason
        {
            get => ackReason;
            set
            {
                ackReason = value;
                RaisePropertyChanged(nameof(AckReason));
            }
        }

        public bool SuppressAnalysis
        {
            get => suppressAnalysis;
            set
            {
                suppressAnalysis = value;
                RaisePropertyChanged(nameof(SuppressAnalysis));
            }
        }
    }

    /// <summary>
    /// Has no members, so the success field of the reply is never read by either form that uses
    /// this type.
    /// </summary>
    public class QuittierenResponse
    {
    }
}
