/*
 * Loads the band history for one well identifier over a date window and exposes it for binding.
 * The constructor stores the identifier, sets a 30-day window ending today and starts the first
 * load. GetHistory repeats the load with the current Uwi, StartDate and EndDate. A successful
 * response replaces History; GraphQL errors or exceptions go to a message box and leave History as
 * it was.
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
    public class SetBandHistoryFormViewModel : BindableBase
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

        public ObservableCollection<BandHistory> History { get; } = new ObservableCollection<BandHistory>();

        public DelegateCommand GetHistory { get; }

        /// <summary>
        /// Uwi and both dates are set before the first load so its query variables are complete;
        /// the load itself finishes after the constructor returns.
        /// </summary>
        public SetBandHistoryFormViewModel(string uwi)
        {
            GetHistory = new DelegateCommand(() => { GetBandHistory(); });
            Uwi = uwi;
            EndDate = DateTime.Today;
            StartDate = DateTime.Today.AddDays(-30);
            GetBandHistory();
        }

       async private void GetBandHistory()
        {
                try
                {
                    var client = GraphQLClientFactory.Create();

                    // Uwi is sent as given; a null StartDate or EndDate falls back to 30 days ago
                    // or today, both formatted yyyy-MM-dd.
                    var graphQLRequest = new GraphQLRequest
                    {
                        Query = @"
                        query BandHistory($uwi: String!, $from: Date!, $to: Date!) {
                            bandHistory(uwi: $uwi, from: $from, to: $to) {
                            bandId
                            changeName
                            oldValue
                            newValue
                            author
                            changeData
                          }
                        }",
                        Variables = new
                        {
                            uwi = Uwi,
                            from = (StartDate ?? DateTime.Today.AddDays(-30)).ToString("yyyy-MM-dd"),
                            to = (EndDate ?? DateTime.Today).ToString("yyyy-MM-dd")
                        }

                    };

                    var graphQLResponse = await client.SendQueryAsync<BandHistoryResponse>(graphQLRequest);
                    var graphqlErrors = graphQLResponse.Errors;
                    if (graphqlErrors != null && graphqlErrors.Any())
                    {
                        MessageBox.Show(GraphQLErrors.Describe(graphqlErrors), "Ошибка GraphQL (Получение истории уставок)");
                        return;
                    }

                    // History is cleared only after the error check; the loop below adds the rows
                    // in the order the server returned them.
                    History.Clear();
                    foreach (var item in graphQLResponse.Data?.BandHistory)
                    {
                        History.Add(item); 
                    }

                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.ToString(), "Произошла ошибка во время истории уставок.");
                }
        }
    }
    public class BandHistoryResponse
    {
        public BandHistory[] BandHistory;
    }

    /// <summary>
    /// Keys such as bandId and changeData fill these properties through Newtonsoft's
    /// case-insensitive matching; OldValue and NewValue are kept as strings.
    /// </summary>
    public class BandHistory
    {
        public int BandId { get; set; }
        public string ChangeName { get; set; }
        public DateTimeOffset ChangeData { get; set; }
        public string Author { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }

    }
}
