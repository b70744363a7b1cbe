/*
 * Backs a net pad shape: OnDataLoaded takes the NetPadExtStyle from the shape and, depending on
 * login, broadcasts an open-state or a snapshot update for its id. OnEdit shows an edit dialog
 * and, when it reports an update, replaces the shape's extension style and CurrentNetPad with the
 * returned data. OpenClick opens the pad on a double click while logged in.
 */
using fastJSON;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Resources;

namespace DalviTra
{
    public class NetPadShapeVM : ShapeBaseVM
    {
        /// <summary>
        /// Time of the last single click from TimeHelper.GetTimeStamp(false); reset to 0 after a
        /// double click, so a third click starts a new pair.
        /// </summary>
        long lastClickTime = 0;
        NetPadExtStyle currentNetPad;

        public NetPadShapeVM() : base()
        {
            ThumbVisibilities[2] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[4] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[6] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[8] = System.Windows.Visibility.Hidden;
        }
       

        internal void OnEdit()
        {
            NetPadOpenDialogManager.Instance.Show(CurrentNetPad, true, new Action<NetPadExtStyle, bool>((netPadData, isUpdated) =>
            {
                if (isUpdated)
                {
                    Shape.extensionStyle = netPadData;
                    CurrentNetPad = netPadData;
                    MessengerHelper.Send(MessageID.UpdateNetPadOpenState, CurrentNetPad.id);
                }
            }));
        }
        public void OnOpen()
        {
            if(UserInfo.IfLogin)
            {
                MessengerHelper.Send(MessageID.OpenShapeFace, CurrentNetPad.id);
            }
        }

        RelayCommand openClick;
        public RelayCommand OpenClick
        {
            get
            {
                // Two clicks less than 300 apart in that timestamp's units open the pad. Example:
                // clicks at 1000 and 1200 open it, and a click at 1400 is then a fresh first
                // click.
                return openClick ?? (openClick = new RelayCommand(() =>
                {

                    var timeNow = TimeHelper.GetTimeStamp(false);
                    if (timeNow - lastClickTime > 0 && timeNow - lastClickTime < 300)
                    {
                        lastClickTime = 0;
                        OnOpen();
                    }
                    else
                    {
                        lastClickTime = timeNow;
                    }
                }));
            }
        }

        public override void OnUnSelected()
        {
            base.OnUnSelected();
        
        }

       
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            // Must be set before the messages below, which read CurrentNetPad.id.
            CurrentNetPad =  Shape.extensionStyle as NetPadExtStyle;
            if(UserInfo.IfLogin)
            {
                UserDataUpdataManager.GetNetPadCode();
                MessengerHelper.Send(MessageID.UpdateNetPadOpenState, CurrentNetPad.id);

            }
            else
            {
                MessengerHelper.Send(MessageID.UpdateNetPadSnapshot, CurrentNetPad.id);
            }
        }

        public NetPadExtStyle CurrentNetPad
        {
            get { return currentNetPad; }
            set
            {
                if (currentNetPad != value)
                {
                    currentNetPad = value;
                    this.RaisePropertyChanged("CurrentNetPad");
                }
            }
        }
   
    }
}
