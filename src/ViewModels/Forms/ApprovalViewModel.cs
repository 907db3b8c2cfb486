/*
 * Loads the list of well mode changes awaiting approval and lets the user approve or reject each
 * one. ApprovalViewModel sends one GraphQL query from its constructor and wraps every returned
 * ApprovalWellMode in a ModeApproval. Each ModeApproval copies the new values for display and
 * holds one ApprovalTask built from the task fields. Its approve and reject commands send a
 * mutation with its Id, and only errors from that mutation are acted on; the Items list is not
 * reloaded afterwards. Failures in either request are reported in a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using analytic.WPF.GraphQL;
using DevExpress.Mvvm;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using GraphQL;
using System.Windows;


namespace analytic.WPF.ViewModels.Forms
{
    public class ApprovalViewModel : BindableBase
    {

        public ObservableCollection<ModeApproval> Items { get; } = new ObservableCollection<ModeApproval>();

        public ApprovalViewModel()
        {
            // The async void load runs on after the constructor returns, and nothing in this view
            // model reloads Items later.
            LoadApproveWellMode();
        }

        async private void LoadApproveWellMode()
        {
                try
                {
                    var client = GraphQLClientFactory.Create();

                    var graphQLRequest = new GraphQLRequest
                    {
                        Query = @"
                        query ApprovalWellModeList($history: Boolean!) {
                          approvalWellModeList(history: $history) {
                            id
                            newQn
                            newQzh
                            newWatercut
                            newHd
                            newPz
                            status
                            author
                            creationDate
                            taskName
                            taskPlanDate
                          }
                        }",
                        Variables = new
                        {
                            history = false
                        }
                    };

                    var graphQLResponse = await client.SendQueryAsync<ApprovalWellModeListResponse>(graphQLRequest);
                    var graphqlErrors = graphQLResponse.Errors;
                    if (graphqlErrors != null && graphqlErrors.Any())
                    {
                        MessageBox.Show(GraphQLErrors.Describe(graphqlErrors), "Ошибка GraphQL (Согласование режима скважины)");
                        return;
                    }

                    // Clearing happens only after an error-free response, so a failed load keeps
                    // whatever Items held.
                    Items.Clear();
                    foreach (var item in graphQLResponse.Data?.ApprovalWellModeList)
                    {
                        // Each row becomes its own ModeApproval, so its commands carry that row's
                        // Id.
                        Items.Add(new ModeApproval(item)); 
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Информация о согласовании режима скважины не загрузилась");
                }
        }
    }                      
    
    public class ModeApproval : BindableBase
    {
        public int Id { get; set; }
        public string Date { get; set; } // CreationDate → только дата без времени

        public string Fio { get; set; }                // Author

        public string Process { get; set; }

        public double? Qzh { get; set; }               // NewQzh

        public double? Percent { get; set; }           // NewWatercut

        public double? Qn { get; set; }                // NewQn

        public double? Hd { get; set; }                // NewHd

        public double? Pz { get; set; }                // NewPz

        /// <summary>
        /// Raises change notification through BindableBase, so the bound task panel can show or
        /// hide when ToggleTaskCommand flips it.
        /// </summary>
        public bool IsTaskOpen
        {
            get => GetProperty(() => IsTaskOpen);
            set => SetProperty(() => IsTaskOpen, value);
        }

        public ObservableCollection<ApprovalTask> Tasks { get; } = new ObservableCollection<ApprovalTask>();

        public DelegateCommand ToggleTaskCommand { get; }
        public DelegateCommand ApproveCommand { get; }
        public DelegateCommand RejectCommand { get; }

        /// <summary>
        /// The parameterless constructor builds the same commands but leaves Id at 0 and Tasks
        /// empty, so Approve or Reject then send id 0.
        /// </summary>
        public ModeApproval()
        {
            ToggleTaskCommand = new DelegateCommand(() => IsTaskOpen = !IsTaskOpen);
            // The lambdas read Id when executed, not when created, so an Id set after the commands
            // exist is what the mutation receives.
            ApproveCommand = new DelegateCommand(() => ChangeStatus(Id, true));
            RejectCommand = new DelegateCommand(() => ChangeStatus(Id, false));
        }

        public ModeApproval(ApprovalWellMode data)
        {
            ToggleTaskCommand = new DelegateCommand(() => IsTaskOpen = !IsTaskOpen);
            ApproveCommand = new DelegateCommand(() => ChangeStatus(Id, true));
            RejectCommand = new DelegateCommand(() => ChangeStatus(Id, false));

            Id = data.Id;
            // Only the date is shown, as dd.MM.yyyy.
            Date = data.CreationDate.ToString("dd.MM.yyyy");
            Fio = data.Author;      
            Qzh = data.NewQzh;          
            Qn = data.NewQn;              
            Percent = data.NewWatercut;          
            Hd = data.NewHd;               
            Pz = data.NewPz;

            // Exactly one task is added per approval; PlanDate becomes null when the server sends
            // no plan date, and Name is copied as is.
            Tasks.Add(new ApprovalTask
            {
                Name = data.TaskName,
                PlanDate = data.TaskPlanDate?.ToString("dd.MM.yyyy")
            });
        }

        /// <summary>
        /// Sends approve as true or false for the given id. Only the response's Errors are read;
        /// its Data is never used, and this ModeApproval and the parent list stay unchanged.
        /// </summary>
        async private void ChangeStatus(int id, bool approved)
        {
                try
                {
                    var client = GraphQLClientFactory.Create();

                    var graphQLRequest = new GraphQLRequest
                    {
                        Query = @"
                        mutation ChangeStatusWellMode($id: Int!, $approve: Boolean!) {
                          changeStatusWellMode(id: $id, approve: $approve) {
                            success
                          }
                        }",
                        Variables = new
                        {
                            id = id,
                            approve = approved,
                        }
                    };

                    var graphQLResponse = await client.SendQueryAsync<ApprovalWellModeListResponse>(graphQLRequest);
                    var graphqlErrors = graphQLResponse.Errors;
                    if (graphqlErrors != null && graphqlErrors.Any())
                    {
                        MessageBox.Show(GraphQLErrors.Describe(graphqlErrors), "Ошибка GraphQL (смена статуса согласования режима скважины)");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Смена статуса согласования режима скважины не удалась.");
                }
        }
    }

    public class ApprovalWellModeListResponse
    {
        public ApprovalWellMode[] ApprovalWellModeList;
    }

    /// <summary>
    /// Mirrors one server row. The list query does not request the Old values, Approver or
    /// ChangeStatusDate, so those stay null when filled from it; Newtonsoft matches the camelCase
    /// keys to these names without regard to case.
    /// </summary>
    public class ApprovalWellMode
    {
        public int Id { get; set; }
        public double? OldQn { get; set; }
        public double? NewQn { get; set; }
        public double? OldQzh { get; set; }
        public double? NewQzh { get; set; }
        public double? OldWatercut { get; set; }
        public double? NewWatercut { get; set; }
        public double? OldHd { get; set; }
        public double? NewHd { get; set; }
        public double? OldPz { get; set; }
        public double? NewPz { get; set; }
        public string Status { get; set; }
        public string Author { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public string Approver { get; set; }
        public DateTimeOffset? ChangeStatusDate { get; set; }
        public string TaskName { get; set; }
        public DateTimeOffset? TaskPlanDate { get; set; }
    }

    /// <summary>
    /// A display-only pair: both values are already formatted strings, PlanDate as dd.MM.yyyy.
    /// </summary>
    public class ApprovalTask
    {
        public string Name { get; set; }
        public string PlanDate { get; set; }
    }
}
