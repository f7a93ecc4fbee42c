/*
 * Event data carrying one read-only member key string, set at construction, together with its
 * MemberKeyEventHandler delegate.
 */
using System;

namespace Reflector.UserInterface
{
    public class MemberKeyEventArgs : EventArgs
    {
        private string memberKey;

        public MemberKeyEventArgs(string memberKey)
        {
            this.memberKey = memberKey;
        }
        
        public string MemberKey
        {
            get { return this.memberKey; }
        }
    }

    public delegate void MemberKeyEventHandler(object sender, MemberKeyEventArgs e);
}
