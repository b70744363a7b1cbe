/*
 * Geometry and scrolling helpers for the WPF main window. They give screen and content-area sizes
 * and the mouse position relative to the content grid, rotate and scale a point about a center,
 * compute bounding rectangles and keep an element visible inside a ScrollViewer. All members are
 * static and stateless. The window-relative ones read MainWindow.Instance.ContentGrid, so that
 * instance must already exist.
 */
using DalviTra;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

public class PositionHelper
{

    /// <summary>
    /// 屏幕的宽高
    /// </summary>
    public static Size ScreenSize()
    {
        // These values come from SystemParameters and describe only the primary monitor, in
        // device-independent units.
        return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
    }

    public static Size WindowSize()
    {
        // ActualWidth and ActualHeight stay 0 until the grid has gone through layout, so an early
        // call returns an empty size.
        return new Size(MainWindow.Instance.ContentGrid.ActualWidth, MainWindow.Instance.ContentGrid.ActualHeight);
    }

    public static Point MousePoint()
    {
        return Mouse.GetPosition(MainWindow.Instance.ContentGrid);
    }

    //绕中心点旋转并缩放
    public static Point RotatePoint(Point target, Point center, double angle, double scale = 1)
    {

        //坐标系转换成笛卡尔是左上角为坐标原点，y轴与坐标系的相反(向上为大，向下为小)
        double m = angle * Math.PI / 180;//转换为弧度

        // The offset from the center is rotated, scaled, then shifted back. Example: target
        // (10,0), center (0,0), angle 90 gives cos 0 and sin 1, so the result is (0,10). Because
        // screen y points down, a positive angle turns the point clockwise.
        double x = ((target.X - center.X) * Math.Cos(m) - (target.Y - center.Y) * Math.Sin(m)) * scale + center.X;
        double y = ((target.X - center.X) * Math.Sin(m) + (target.Y - center.Y) * Math.Cos(m)) * scale + center.Y;

        return new Point(x, y);
    }


    /// <summary>
    /// 获取最小包围矩形
    /// </summary>
    public static Rect GetBorderRect(Point[] points)
    {
        // The edges start inverted so that the first point sets all four of them. With an empty
        // array they stay inverted, width and height come out negative, and the Rect constructor
        // throws an ArgumentException.
        double left = int.MaxValue;
        double top = int.MaxValue;
        double right = int.MinValue;
        double bottom = int.MinValue;
        foreach (Point p in points)
        {
            if (left > p.X)
                left = p.X;
            if (right < p.X)
                right = p.X;


            if (top > p.Y)
                top = p.Y;
            if (bottom < p.Y)
                bottom = p.Y;
        }
        return new Rect(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// 获取最小包围矩形
    /// </summary>
    public static Rect GetBorderRect(List<Rect> rects)
    {
        double left = int.MaxValue;
        double top = int.MaxValue;
        double right = int.MinValue;
        double bottom = int.MinValue;
        foreach (Rect rect in rects)
        {
            if (left > rect.X)
                left = rect.X;
            // Right and bottom track each rect's far edge (X + Width, Y + Height), so the result
            // fully encloses every rect.
            if (right < rect.X + rect.Width)
                right = rect.X + rect.Width;


            if (top > rect.Y)
                top = rect.Y;
            if (bottom < rect.Y + rect.Height)
                bottom = rect.Y + rect.Height;
        }
        return new Rect(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// 滚动条自动滚动
    /// </summary>
    /// <param name="element">要显示的元素</param>
    /// <param name="scrollViewer">滚动容器</param>
    /// <param name="borderLength">边距</param>
    public static void ScrollViewToHorizontalCenter(FrameworkElement element, ScrollViewer scrollViewer, double borderLength)
    {
        double offset = scrollViewer.HorizontalOffset;
        Point point = new Point(offset, 0);
        // Transforming the point (offset, 0) from element space into viewer space gives the
        // element's left edge in the viewport plus the current offset. That is its position in the
        // scrolled content, which can be compared with HorizontalOffset.
        double newoffset = element.TransformToVisual(scrollViewer).Transform(point).X;

        // This scrolls only when the element lies within borderLength of either viewport edge, or
        // beyond it. Example: offset 100, viewport 500, border 20, an element 50 wide at 550.
        // Since 550 > 100 + 500 - 20 - 50 = 530, the new offset is 550 + 25 - 250 = 325, which
        // centers the element.
        if (newoffset > offset + scrollViewer.ActualWidth - borderLength - element.ActualWidth ||
            newoffset < offset + borderLength)
            scrollViewer.ScrollToHorizontalOffset(newoffset + element.ActualWidth / 2 - scrollViewer.ActualWidth / 2);
    }

    /// <summary>
    /// 滚动条自动滚动
    /// </summary>
    /// <param name="element">要显示的元素</param>
    /// <param name="scrollViewer">滚动容器</param>
    /// <param name="borderLength">边距</param>
    public static void ScrollViewToVerticalCenter(FrameworkElement element, ScrollViewer scrollViewer, double borderLength)
    {
        double offset = scrollViewer.VerticalOffset;
        Point point = new Point(0, offset);
        double newoffset = element.TransformToVisual(scrollViewer).Transform(point).Y;
        if (newoffset > offset + scrollViewer.ActualHeight - borderLength- element.ActualHeight ||
            newoffset < offset + borderLength)
            scrollViewer.ScrollToVerticalOffset(newoffset + element.ActualHeight / 2 - scrollViewer.ActualHeight / 2);
    }

    /// <summary>
    /// 滚动条自动滚动
    /// </summary>
    /// <param name="element">要显示的元素</param>
    /// <param name="scrollViewer">滚动容器</param>
    /// <param name="borderLength">边距</param>
    public static void ScrollViewToHorizontalRight(FrameworkElement element, ScrollViewer scrollViewer, double borderLength)
    {
        double offset = scrollViewer.HorizontalOffset;
        Point point = new Point(offset, 0);
        double newoffset = element.TransformToVisual(scrollViewer).Transform(point).X;

        if (newoffset > offset + scrollViewer.ActualWidth - borderLength - element.ActualWidth ||
            newoffset < offset + borderLength)
            scrollViewer.ScrollToHorizontalOffset(newoffset - borderLength);
    }

    /// <summary>
    /// 滚动条自动滚动
    /// </summary>
    /// <param name="element">要显示的元素</param>
    /// <param name="scrollViewer">滚动容器</param>
    /// <param name="borderLength">边距</param>
    public static void ScrollViewToVerticalTop(FrameworkElement element, ScrollViewer scrollViewer, double borderLength)
    {
        double offset = scrollViewer.VerticalOffset;
        Point point = new Point(0, offset);
        double newoffset = element.TransformToVisual(scrollViewer).Transform(point).Y;
        if (newoffset > offset + scrollViewer.ActualHeight - borderLength - element.ActualHeight ||
            newoffset < offset + borderLength)
            scrollViewer.ScrollToVerticalOffset(newoffset - borderLength);
    }
}
