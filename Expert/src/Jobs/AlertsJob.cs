using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using Quartz;

namespace Expert.Jobs
{
    /// <summary>
    /// Периодическая проверка уведомлений: каждое непрочитанное уведомление текущего пользователя
    /// показывается всплывающим окном главной формы (в потоке UI).
    /// </summary>
    [DisallowConcurrentExecution]
    public class AlertsJob : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var mainForm = Program.MainForm;
                if (mainForm == null || mainForm.IsDisposed)
                    return;

                IAlertService service = new AlertService();
                var alerts = await service.GetUnReadListAsync();
                foreach (var alert in alerts)
                    mainForm.SafeAction(() => mainForm.ShowAlert(alert));
            }
            catch (Exception e)
            {
                // A failed check is logged; the next run of the trigger tries again.
                Program.Log.Error(e);
            }
        }
    }
}
