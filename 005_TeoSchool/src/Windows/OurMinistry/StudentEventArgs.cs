/*
 * Event data carrying the Student that was selected.
 */
using System;
using TeoSchool.Code.Entity;

namespace TeoSchool.Windows.OurMinistry
{
    public class StudentEventArgs : EventArgs
    {
        public Student SelectedStudent { get; set; }
    }
}
