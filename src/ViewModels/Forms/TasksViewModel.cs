/*
 * View model for the operational-measures list. It loads the measures for a date range from
 * GraphQL into Tasks, changes a selected measure's status through a mutation followed by a reload,
 * and opens a history dialog. The constructor sets the range to the last 30 days and starts a load
 * at once without waiting for it. Failures are reported in message boxes rather than thrown to the
 * caller.
 */
using analytic.WPF.GraphQL;
using analytic.WPF.Services;
using analytic.WPF.ViewModels;
using analytic.WPF.Views.Forms;
using DevExpress.Mvvm;
using GraphQL;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
public class TasksViewModel : BindableBase
{
/// <summary>
/// Refilled in place (Clear, then Add) so bindings keep the same collection instance across
/// reloads.
/// </summary>
public ObservableCollection<OMDTO> Tasks { get; } = new ObservableCollection<OMDTO>();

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

    public OMDTO SelectedTask
    {
        get => GetProperty(() => SelectedTask);
        set => SetProperty(() => SelectedTask, value);
    }

    /// <summary>
    /// Sent together with SelectedTask.Id when ChangeStatusCommand runs.
    /// </summary>
    public OmStatus SelectedStatus
    {
        get => GetProperty(() => SelectedStatus);
        set => SetProperty(() => SelectedStatus, value);
    }

    public DelegateCommand GetOm { get; }
    public DelegateCommand HistoryCommand { get; }
    public DelegateCommand ExportExcelCommand { get; }
    public DelegateCommand ChangeStatusCommand { get; }

    public TasksViewModel()
    {
        GetOm = new DelegateCommand(() => GetOM());
        HistoryCommand = new DelegateCommand(() => OpenHistory());
        ExportExcelCommand = new DelegateCommand(() => { });
        // Does nothing when no task is selected.
        ChangeStatusCommand = new DelegateCommand(() => { if (SelectedTask != null) ChangeStatus(SelectedTask.Id, SelectedStatus); });

        //Базовые даты
        EndDate = DateTime.Today;
        // Default window: from 30 days before today up to today.
        StartDate = DateTime.Today.AddDays(-30);

        //Подтянуть задания при открытии
        GetOM();
    }

    #region логика кнопок страницы 
    /// <summary>
    /// async void: the caller regains control at the first await, so the constructor returns before
    /// the data arrives. Null dates fall back to the same 30-day defaults as the constructor. Dates
    /// are formatted as yyyy-MM-dd for the Date! variables.
    /// </summary>
    private async void GetOM()
    {
        try
        {
            var client = GraphQLClientFactory.Create();

            var request = new GraphQLRequest
            {
                Query = @"
                        query OperationalMeasures($from: Date!, $to: Date!) {
                            operationalMeasures(from: $from, to: $to) {
                            id
                            unp
                            well
                            kust
                            field
                            modeQzh
                            modeQn
                            modeWatercut
                            curQzh
                            curQn
                            curWatercut
                            deviationDate
                            devQn
                            devQzh
                            devWatercut
                            initiator
                            task
                            planDate
                            status
                            comment
                            factDate
                          }
                        }",
                Variables = new
                {
                    from = (StartDate ?? DateTime.Today.AddDays(-30)).ToString("yyyy-MM-dd"),
                    to = (EndDate ?? DateTime.Today).ToString("yyyy-MM-dd")
                }
            };

            var resp = await client.SendQueryAsync<OMResponse>(request);

            // On GraphQL errors the message is shown and the current list is left untouched.
            if (resp.Errors != null && resp.Errors.Any())
            {
                MessageBox.Show(GraphQLErrors.Describe(resp.Errors),"Ошибка GraphQL (Получение заданий)");return;
            }

            // Cleared before filling, so a reload replaces the rows instead of appending to them.
            Tasks.Clear();
            foreach (var t in resp.Data?.OperationalMeasures)
            {
                Tasks.Add(t);
            }
        }
        catch(Exception ex)
        {
            // Shows the full exception text, stack trace included.
            MessageBox.Show(ex.ToString(),"Произошла ошибка во время получения заданий.");
        }
       
    }

    /// <summary>
    /// Sends the id and new status as mutation variables. On success it calls GetOM, so the list is
    /// reloaded for the current date range and shows the status as the server now holds it.
    /// </summary>
    private async void ChangeStatus(int id, OmStatus status)
    {
        try
        {
            var client = GraphQLClientFactory.Create();
            var request = new GraphQLRequest
            {
                Query = @"
                        mutation UpdateOperationalMeasureStatus($id: Int!, $status: OmStatus!) {
                            updateOperationalMeasureStatus(id: $id, status: $status) {
                            success
                          }
                        }",
                Variables = new {id,status}
            };
            var resp = await client.SendQueryAsync<OMResponse>(request);
            if (resp.Errors != null && resp.Errors.Any())
            {
                MessageBox.Show(GraphQLErrors.Describe(resp.Errors), "Ошибка GraphQL (обновление статуса задания)"); return;
            }
            GetOM();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.ToString(), "Связь с бэком не удалась");
        }
        
    }

    private void OpenHistory()
    {
        // Owner ties the dialog to the main window. ShowDialog blocks until the dialog is closed.
        var window = new OperationEventHistoryForm { Owner = Application.Current.MainWindow };
        window.ShowDialog();
    }
    #endregion

}

//Дто для записи в лист
public class OMDTO
{
    /// <summary>
    /// Properties mirror the fields selected in GetOM's query. Newtonsoft matches the camelCase
    /// JSON names to them regardless of case.
    /// </summary>
    public int Id { get; set; }
    public string Unp { get; set; }
    public string Well { get; set; }
    public string Kust { get; set; }
    public string Field { get; set; }

    public double ModeQzh { get; set; }
    public double ModeQn { get; set; }
    public double ModeWatercut { get; set; }

    public double CurQzh { get; set; }
    public double CurQn { get; set; }
    public double CurWatercut { get; set; }

    public DateTimeOffset DeviationDate { get; set; }
    public double DevQn { get; set; }
    public double DevQzh { get; set; }
    public double DevWatercut { get; set; }

    public string Initiator { get; set; }
    public string Task { get; set; }
    public DateTimeOffset PlanDate { get; set; }
    public string Status { get; set; }
    public string Comment { get; set; }
    /// <summary>
    /// Nullable, unlike PlanDate, so a measure without this date deserializes as null.
    /// </summary>
    public DateTimeOffset? FactDate { get; set; }
}
public class OMResponse
{
    /// <summary>
    /// A public field, which Newtonsoft fills as well. Its name matches the operationalMeasures
    /// root field of the query.
    /// </summary>
    public OMDTO[] OperationalMeasures;

}
}
