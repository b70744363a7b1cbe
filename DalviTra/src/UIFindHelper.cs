/*
 * Searches the WPF visual tree through VisualTreeHelper, either upward for the nearest matching
 * ancestor or downward for the first or all matching descendants. A match must be of the requested
 * type. When a tag is passed, it must also have a non-null Tag that Equals that tag; with a null
 * tag the type alone decides. The starting object itself is never tested.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

public class UIFindHelper
{
    /// <summary>
    /// 查找任何类型的父类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dp"></param>
    /// <param name="tag">是否判断tag，为null则不判断，返回第一个isfindgroup实例，有Tag则判断Tag是否相同，返回第一个Tag相等的group</param>
    /// <returns></returns>
    public static T FindParent<T>(DependencyObject dp, object tag = null) where T : FrameworkElement
    {
        // VisualTreeHelper.GetParent accepts only Visual or Visual3D objects, so dp must be one of
        // them.
        DependencyObject parent = VisualTreeHelper.GetParent(dp);
        if (parent != null)
        {
            if (parent is T)
            {
                if (tag == null || (tag != null && parent is FrameworkElement && (parent as FrameworkElement).Tag != null && (parent as FrameworkElement).Tag.Equals(tag)))
                    return parent as T;
            }
            // A type match with the wrong Tag does not stop the climb. The recursion goes on up to
            // the root, where it returns null.
            parent = FindParent<T>(parent, tag);
            if (parent != null)
            {
                if (parent is T)
                    return parent as T;
            }
        }
        return null;
    }

    public static childItem FindChild<childItem>(DependencyObject obj, object tag = null) where childItem : FrameworkElement
    {
        DependencyObject child = null;

        if (obj == null)
        {
            return default(childItem);
        }

        // The search is depth-first and pre-order: each child is tested before its descendants,
        // and an earlier sibling's whole subtree is searched before the next sibling.
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            child = VisualTreeHelper.GetChild(obj, i);

            if (child != null && child is childItem)
            {
                if (tag == null || (tag != null && child is FrameworkElement && (child as FrameworkElement).Tag != null && (child as FrameworkElement).Tag.Equals(tag)))
                    return (childItem)child;
            }

            if (child != null)
            {
                childItem childOfChild = FindChild<childItem>(child, tag);

                if (childOfChild != null)
                    return childOfChild;
            }
        }
        return default(childItem);
    }

    public static List<childItem> FindChildList<childItem>(DependencyObject obj, object tag = null) where childItem : FrameworkElement
    {
        DependencyObject child = null;
        List<childItem> list = new List<childItem>();
        if (obj == null)
        {
            return list;
        }

        for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
        {
            child = VisualTreeHelper.GetChild(obj, i);
            if (child != null && child is childItem)
            {
                if (tag == null || (tag != null && child is FrameworkElement && (child as FrameworkElement).Tag != null && (child as FrameworkElement).Tag.Equals(tag)))
                    list.Add((childItem)child);
            }
            if (child != null)
            {
                // Matches nested inside other matches are collected too, in pre-order. The list
                // returned is never null.
                list.AddRange(FindChildList<childItem>(child, tag));
            }
        }
        return list;
    }
}
