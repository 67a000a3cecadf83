/*
 * Writes analysis progress as plain lines to a text writer. The job-control callbacks record the
 * task, sub-task and percentage, and each of them calls update. update writes only the sub-task
 * name, and only when it differs from the last one written, so repeated calls with the same
 * sub-task print once.
 */
using com.borland.sapient.core;
using Branetec.Modeling.AuditsCLI.Resources;
using System;
using System.IO;

namespace Branetec.Modeling.AuditsCLI.QA.AuditView
{
    class Progress : JobControl
    {
        private string task = string.Empty;
        private string subTaskName = string.Empty;
        private int percentDone;
        private int width = 60;
        private string mostRecentMessage;
        private TextWriter output;

        internal Progress(string type, TextWriter output)
        {
            
            this.subTaskName = QAResources.GetString("qa.preparing");
            this.output = output;
        }

        public override void complete(int completed)
        {
            this.percentDone = completed;
            update();
        }

        public override void start(string task)
        {
            this.task = task;
            update();
        }
        
        public override void subTask(string name)
        {
            this.subTaskName = name;
            update();
        }

        /// <summary>Releases the resources for the progress monitor once they are not needed.</summary>
        public void stop()
        {
            // no-op
        }
         
        /// <summary>Updates the console.</summary>
        private void update()
        {
            // mostRecentMessage starts null, so the first update prints the preparing text set in
            // the constructor, unless that text is itself null.
            if (subTaskName != mostRecentMessage)
            {
                mostRecentMessage = subTaskName;
                output.WriteLine(subTaskName);
            }

        }
    }
}
