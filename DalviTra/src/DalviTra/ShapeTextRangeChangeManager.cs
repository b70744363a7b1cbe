/*
 * Reads and changes text formatting for the shapes selected in PrepareEditorVM. Each getter reads
 * from the first text range of the first selected shape and falls back to a fixed default when
 * nothing is selected or the range is null. Each setter wraps its change in an action passed to
 * ActionManager through AddActionRecord and applies it to the text ranges of every selected shape.
 * For grid tables, the ranges are those of the selected cells, or of all cells when none is
 * selected. Most setters open IfCanWrite around each write and close it afterwards.
 */
using System;
using System.Collections.Generic;

namespace DalviTra
{
    public class ShapeTextRangeChangeManager
    {
        public static bool IfGridTable()
        {
            // Only the first selected shape is checked, so a mixed selection starting with a grid
            // table counts as a table.
            return PrepareEditorVM.Instance.SelectShapeVMs.Count > 0 && PrepareEditorVM.Instance.SelectShapeVMs[0].ShapeType == ShapeType.msoGridTable;
        }
        public static bool IfTypeMsoTextBox()
        {
            // True only when the selection is non-empty and every shape is a text box; an empty
            // selection gives false.
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                foreach(var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    if (vm.ShapeType != ShapeType.msoTextBox)
                        return false;
                }
                return true;
            }
            return false;
        }

        public static void AddActionRecord(Action action,string tag = null)
        {
            // The action kind follows the first selected shape only: grid tables record an
            // extension-attribute action, everything else a text-attribute action, and the tag is
            // passed through unchanged.
            if(IfGridTable())
                ActionManager.AddShapeExtensionAttributeAction(() => { action();}, tag);
            else
                ActionManager.AddShapeTextAttributeAction(() => { action(); }, tag);
        }

        public static TextRange GetFirstTextRange(ShapeBaseVM vm)
        {
            // For a grid table this is the first selected cell's range, or the first cell's range
            // when no cell is selected, which requires Items to be non-empty; other shapes return
            // Shape.TextRange, which may be null, hence the getters' null checks.
            if (vm.Shape.shapeType == ShapeType.msoGridTable && vm is GridTableShapeVM gridTableShapeVM)
            {
                return gridTableShapeVM.currentSelectList.Count > 0 ? gridTableShapeVM.currentSelectList[0].TextRange : (gridTableShapeVM.Shape.extensionStyle as GridTableExtStyle).Items[0].TextRange;
            }
            return vm.Shape.TextRange;
        }

        public static List<TextRange> GetTextRangeList(ShapeBaseVM vm)
        {
            List<TextRange> textRangeList = new List<TextRange>();
            // A grid-table shape whose VM is not a GridTableShapeVM yields an empty list, so
            // setters skip it, whereas GetFirstTextRange falls back to Shape.TextRange for it.
            if (vm.Shape.shapeType == ShapeType.msoGridTable)
            {
                if (vm is GridTableShapeVM gridTableShapeVM)
                {
                    if (gridTableShapeVM.currentSelectList.Count > 0)
                    {
                        foreach(var item in gridTableShapeVM.currentSelectList)
                        {
                            textRangeList.Add(item.TextRange);
                        }
                    }
                    else
                    {
                        foreach (var item in (gridTableShapeVM.Shape.extensionStyle as GridTableExtStyle).Items)
                        {
                            textRangeList.Add(item.TextRange);
                        }
                    }
                }
            }
            else
            {
                textRangeList.Add(vm.Shape.TextRange);
            }
            return textRangeList;
        }

        public static string GetAnchor()
        {
            // An empty selection or a null range returns "m" as the default.
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if(range != null)
                    return range.Anchor;
            }
            return "m";
        }
        public static void SetAnchor(string achorStr)
        {
            // Unlike the other text setters, Anchor is written without toggling IfCanWrite.
            AddActionRecord(() => {
                foreach(var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                        range.Anchor = achorStr;
                }
                               }, null);
        }
        public static string GetAlign()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.Align;
            }
            return "c";
        }
        public static void SetAlign(string alignStr)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        // IfCanWrite is set true just for this write and left false afterwards,
                        // whatever its value was before.
                        range.IfCanWrite = true;
                        range.Align = alignStr;
                        range.IfCanWrite = false;
                    }
                }
            }, null);
        }
        public static string GetTextFillColor()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.TextFillColor;
            }
            // The default is an ARGB string with zero alpha, that is, no fill.
            return "#00ffffff";
        }

        public static void SetTextFillColor(string TextFillColor)
        {
            AddActionRecord(() => {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    // For grid tables the fill colour goes to each cell's CustomBackground, not to
                    // a text range. Other shapes write TextRange.TextFillColor directly, without
                    // IfCanWrite.
                    if(vm.Shape.shapeType == ShapeType.msoGridTable)
                    {
                        if (vm is GridTableShapeVM gridTableShapeVM)
                        {
                            if(gridTableShapeVM.currentSelectList.Count >0)
                            {
                                foreach (var item in gridTableShapeVM.currentSelectList)
                                {
                                    item.CustomBackground = TextFillColor;
                                }
                            }else
                            {
                                foreach (var item in (gridTableShapeVM.Shape.extensionStyle as GridTableExtStyle).Items)
                                {
                                    item.CustomBackground = TextFillColor;
                                }
                            }
                        }
                    }
                    else
                        vm.Shape.TextRange.TextFillColor = TextFillColor;
                }
            }, null);
        }

        public static string GetFontColor()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.FontColor;
            }
            // The default font colour is opaque black in ARGB form.
            return "#ff000000";
        }
        public static void SetFontColor(string FontColor)
        {
            AddActionRecord(() => {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.FontColor = FontColor;
                        range.IfCanWrite = false;
                    }
                }
            }, null);
        }
        public static string GetFontName()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.FontName;
            }
            // Font name, underline, italic and bold follow the same pattern: first-range read with
            // a fixed default, and a write to all ranges under IfCanWrite.
            return "Arial";
        }
        public static void SetFontName(string FontName)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.FontName = FontName;
                        range.IfCanWrite = false;
                    }
                }
            }, null);
        }
        public static bool GetIfUnderline()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.IsUnderline;
            }
            return false;
        }
        public static void SetIfUnderline(bool IsUnderline)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.IsUnderline = IsUnderline;
                        range.IfCanWrite = false;
                    }
                }
            }, null);
        }
        public static bool GetIfItalic()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.Italic;
            }
            return false;
        }
        public static void SetIfItalic(bool IsItalic)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.Italic = IsItalic;
                        range.IfCanWrite = false;
                    }
                }
            }, null);
        }
        public static bool GetIfBold()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.Bold;
            }
            return false;
        }
        public static void SetIfBold(bool IsBold)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.Bold = IsBold;
                        range.IfCanWrite = false;
                    }
                }
            }, null);
        }
        public static bool GetIfVoiceEvaluation()
        {
            bool? ifShowVoiceEvaluation = null;
            // The result is true only if at least one text box is selected and every selected text
            // box has evaluation on; one that is off forces false for good. For example, {on, off}
            // gives false, {on, picture} gives true, and no text boxes gives false.
            foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
            {
                if (vm.ShapeType == ShapeType.msoTextBox)
                {
                    if(vm.Shape.TextRange.IfVoiceEvaluation)
                    {
                        if (!ifShowVoiceEvaluation.HasValue)
                            ifShowVoiceEvaluation = true;
                    }else
                    {
                        ifShowVoiceEvaluation = false;
                    }
                }
            }
            return ifShowVoiceEvaluation == true;
        }
        public static void SetIfVoiceEvaluation(bool IfShowVoiceEvaluation)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    // The value is set on TextShapeVM rather than on the text range; text boxes
                    // whose VM is another class are skipped.
                    if (vm.ShapeType == ShapeType.msoTextBox)
                    {
                        if(vm is TextShapeVM textShapeVM)
                        {
                            textShapeVM.IfShowVoiceEvaluation = IfShowVoiceEvaluation;
                        }
                    }
                }
            },null);
        }

        public static double GetOpacity()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.Opacity;
            }
            // The default opacity is 1.
            return 1;
        }
        public static void SetOpacity(double op)
        {
            AddActionRecord(() => {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.Opacity = op;
                        range.IfCanWrite = false;
                    }
                }
            }, "ShapeTextOpacity");
        }


        public static int GetFontSize()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.FontSize;
            }
            // The default font size is 35.
            return 35;
        }
        public static void SetFontSize(int FontSize)
        {
            AddActionRecord(() => {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.FontSize = FontSize;
                        range.IfCanWrite = false;
                    }
                }
            }, "ShapeTextFontSize");
        }
        public static float GetLineSpacing()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var range = GetFirstTextRange(PrepareEditorVM.Instance.SelectShapeVMs[0]);
                if (range != null)
                    return range.LineSpacing;
            }
            // The default line spacing is 1.
            return 1f;
        }
        public static void SetLineSpacing(float lineSpacing)
        {
            AddActionRecord(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var textRangeList = GetTextRangeList(vm);
                    foreach (var range in textRangeList)
                    {
                        range.IfCanWrite = true;
                        range.LineSpacing = lineSpacing;
                        range.IfCanWrite = false;
                    }
                }
            }, "ShapeTextLineSpacing");
        }
    }
}
