/*
 * Declares the list form for gauge check records; all behavior comes from BaseListForm and the
 * options passed in.
 */
namespace Expert.Forms.Refs;

using ExpertModels;
using ExpertModels.Laboratory;
using Expert.Services;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraScheduler;
using Controls;

public class GaugeCheckListForm(BaseListFormOptions<GaugesCheckModel> options) : BaseListForm<GaugesCheckModel>(options)
{
}
