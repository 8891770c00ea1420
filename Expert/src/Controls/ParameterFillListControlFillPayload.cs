/*
 * Bundles an optional date and an optional parameter view into one mutable object; either property
 * may be left null.
 */
using System;
using ExpertModels.Parameters;
using Microsoft.Data.SqlClient;
using System.Windows.Forms;
using Expert;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace Expert.Controls;
public class ParameterFillListControlFillPayload
{
    public DateTime? Dated { get; set; }
    public ParameterView? ParameterView { get; set; }
}
