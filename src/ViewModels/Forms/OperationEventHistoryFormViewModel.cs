/*
 * Loads the change history of operational measures for a date window, with no well filter, and
 * exposes it for binding. The constructor sets the window to the last 30 days up to today and
 * starts the first load. GetHistory reruns the load with the current StartDate and EndDate. A
 * successful response replaces History with the returned rows, while GraphQL errors or exceptions
 * are shown in a message box and leave History unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using analytic.WPF.GraphQL;
using DevExpress.Mvvm;
using Newtonsoft.Json;
using GraphQL;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
    public class OperationEventHistoryFormViewModel : BindableBase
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

        public ObservableCollection<OMHistory> History { get; } = new ObservableCollection<OMHistory>();

        public DelegateCommand GetHistory { get; }

        public OperationEventHistoryFormViewModel()
        {
            // The load is not awaited, so the command returns at once; when several loads overlap,
            // the one that completes last decides what History holds.
            GetHistory = new DelegateCommand(() => { GetHistoryRequest(); });
            EndDate = DateTime.Today;
            StartDate = DateTime.Today.AddDays(-30);
            GetHistoryRequest();
        }

        async private void GetHistoryRequest()
        {
                try
                {
                    var client = GraphQLClientFactory.Create();

                    // Both dates go out as yyyy-MM-dd strings; a cleared StartDate or EndDate
                    // falls back to 30 days ago or today, so the Date! arguments are never null.
                    var graphQLRequest = new GraphQLRequest
                    {
                        Query = @"
                        query OperationalMeasureHistory($from: Date!, $to: Date!) {
                            operationalMeasureHistory(from: $from, to: $to) {
                            id
                            unp
                            well
                            task
                            fieldChanged
                            newValue
                            planDate
                            changedBy
                            changedAt
                          }
                        }",
                        Variables = new
                        {
                            from = (StartDate ?? DateTime.Today.AddDays(-30)).ToString("yyyy-MM-dd"),
                            to = (EndDate ?? DateTime.Today).ToString("yyyy-MM-dd")
                        }

                    };

                    var graphQLResponse = await client.SendQueryAsync<OMHistoryResponse>(graphQLRequest);
                    var graphqlErrors = graphQLResponse.Errors;
                    if (graphqlErrors != null && graphqlErrors.Any())
                    {
                        MessageBox.Show(GraphQLErrors.Describe(graphqlErrors), "Ошибка GraphQL (Получение истории заданий)");
                        return;
                    }

                    // History is cleared only after the error check, so a failed request keeps the
                    // previous rows.
                    History.Clear();
                    foreach (var item in graphQLResponse.Data?.OperationalMeasureHistory)
                    {
                        History.Add(item); 
                    }

                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.ToString(), "Произошла ошибка во время получения истории заданий.");
                }
        }
    }
    public class OMHistoryResponse
    {
        public OMHistory[] OperationalMeasureHistory;
    }

    /// <summary>
    /// Filled by Newtonsoft's case-insensitive name matching from the camelCase keys requested in
    /// the query. Id is long and both dates are DateTimeOffset, so the server's values must convert
    /// to those types or deserialization fails.
    /// </summary>
    public class OMHistory
    {
        public long Id { get; set; }
        public string Unp { get; set; }
        public string Well { get; set; }
        public string Task { get; set; }
        public string FieldChanged { get; set; }
        public string NewValue { get; set; }
        public DateTimeOffset PlanDate { get; set; }
        public string ChangedBy { get; set; }
        public DateTimeOffset ChangedAt { get; set; }

    }
}
