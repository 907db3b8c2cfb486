/*
 * Loads the alarm action log for one well identifier over a date window and exposes it for
 * binding. The constructor stores the identifier, sets a window from 30 days before today to
 * today, and starts the first load. The GetHistory command reruns the same load with whatever
 * StartDate and EndDate the view holds by then. A successful GraphQL response replaces the
 * contents of History. GraphQL errors or exceptions are shown in a message box and leave History
 * as it was.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using analytic.WPF.GraphQL;
using DevExpress.Mvvm;
using Newtonsoft.Json;
using GraphQL;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
    public class AlarmHistoryFormViewModel : BindableBase
    {
        public DateTime? StartDate
        {
            get => GetProperty(() => StartDate);
            set => SetProperty(() => StartDate, value);
        }

        public DateTime? EndDate
        {
            get => GetProperty(() => EndDate);
            set => SetProperty(() => EndDate, value);
        }

        public string Uwi
        {
            get => GetProperty(() => Uwi);
            set => SetProperty(() => Uwi, value);
        }

        public ObservableCollection<AlarmHistory> History { get; } = new ObservableCollection<AlarmHistory>();

        public DelegateCommand GetHistory { get; }

        public AlarmHistoryFormViewModel(string uwi)
        {
            // The async void loader is not awaited, so the command returns before the data
            // arrives; if two requests overlap, whichever finishes last fills History.
            GetHistory = new DelegateCommand(() => { GetActionLog(); });
            Uwi = uwi;
            EndDate = DateTime.Today;
            StartDate = DateTime.Today.AddDays(-30);
            // Called last so the query sees Uwi and both dates already set; the constructor
            // returns with History still empty.
            GetActionLog();
        }

        async private void GetActionLog()
        {
                try
                {
                    var client = GraphQLClientFactory.Create();

                    var graphQLRequest = new GraphQLRequest
                    {
                        Query = @"
                        query AlarmActionLog($uwi: String!, $from: Date!, $to: Date!) {
                            alarmActionLog(uwi: $uwi, from: $from, to: $to) {
                            alarmId
                            alarm
                            at
                            actor
                            action
                            comment
                            isSuppressed
                          }
                        }",
                        Variables = new
                        {
                            uwi = Uwi,
                            from = (StartDate ?? DateTime.Today.AddDays(-30)).ToString("yyyy-MM-dd"),
                            to = (EndDate ?? DateTime.Today).ToString("yyyy-MM-dd")
                        }

                    };

                    // After the await, the method continues on the captured context, so when
                    // started on the UI thread the Clear and Add calls below run there, as a
                    // WPF-bound ObservableCollection needs.
                    var graphQLResponse = await client.SendQueryAsync<AlarmHistoryResponse>(graphQLRequest);
                    var graphqlErrors = graphQLResponse.Errors;
                    if (graphqlErrors != null && graphqlErrors.Any())
                    {
                        MessageBox.Show(GraphQLErrors.Describe(graphqlErrors), "Ошибка GraphQL (Получение истории алармов)");
                        return;
                    }

                    History.Clear();
                    // A missing Data or a null list empties History instead of failing.
                    foreach (var item in graphQLResponse.Data?.AlarmActionLog ?? new AlarmHistory[0])
                    {
                        History.Add(item); 
                    }

                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.ToString(), "Произошла ошибка во время получения истории алармов.");
                }
        }
    }
    public class AlarmHistoryResponse
    {
        public AlarmHistory[] AlarmActionLog;
    }

    public class AlarmHistory
    {
        public int AlarmId { get; set; }
        public string Alarm { get; set; }
        public DateTimeOffset At { get; set; }
        public string Actor { get; set; }
        public string Action { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// The property name is spelled differently from the JSON key, so case-insensitive matching
        /// alone would not fill it.
        /// </summary>
        [JsonProperty("isSuppressed")]
        public bool IsSupressed { get; set; }

    }
}
