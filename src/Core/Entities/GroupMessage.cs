using BrileBex.Core.Enums;
using BrileBex.UI.ViewModels;
using System;

namespace BrileBex.Core.Entities
{
    public class GroupMessage : BaseViewModel
    {
        private TopicProccessState state;

        public int Id { get; set; }

        public int Number { get; set; }

        public int TopicId { get; set; }

        public string Subject { get; set; }

        public DateTime Date { get; set; }

        public int PersonId { get; set; }

        public TopicProccessState State
        {
            get => state;
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }
    }
}
