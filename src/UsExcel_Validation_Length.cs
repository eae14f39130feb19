/*
 * Pairs an NPOI data validation constraint, datachk, with a title string in one settable object.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.Streaming;
using NPOI.XSSF.UserModel;
using System;
using Us.Core.Entity;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
  #region Public Class 表格樣式設定項
  public class UsExcel_Validation_Length
  {
    public NPOI.SS.UserModel.IDataValidationConstraint datachk { get; set; }
    public String title { get; set; } 
  }
  #endregion
}
