using BrileBex.Core.Entities;
using BrileBex.UI.Models;
using Xunit;

namespace UI.Tests
{
    public class PaginationTests
    {
        private static Pagination Paged(int count)
        {
            var group = new DiscussionGroup { Name = "g" };
            for (int i = 1; i <= count; i++)
                group.Messages.Add(new GroupMessage { Number = i });
            return new Pagination { SelectedGroup = group };
        }

        private static void Shows(Pagination pagination, int page, int firstNumber, int count)
        {
            Assert.Equal(page, pagination.PageNumber);
            Assert.Equal(count, pagination.Messages.Count);
            Assert.Equal(firstNumber, pagination.Messages[0].Number);
        }

        [Fact]
        public void MovesThroughPagesAndStopsAtTheEnds()
        {
            var pagination = Paged(45);
            Assert.Equal(3, pagination.TotalPages);
            Shows(pagination, 1, 1, 20);
            pagination.PreviousCommand.Execute(null);
            Shows(pagination, 1, 1, 20);
            pagination.NextCommand.Execute(null);
            Shows(pagination, 2, 21, 20);
            pagination.LastPageCommand.Execute(null);
            Shows(pagination, 3, 41, 5);
            pagination.NextCommand.Execute(null);
            Shows(pagination, 3, 41, 5);
            pagination.PreviousCommand.Execute(null);
            Shows(pagination, 2, 21, 20);
            pagination.FirstPageCommand.Execute(null);
            Shows(pagination, 1, 1, 20);
        }

        [Fact]
        public void GoesToAnyPageInRangeAndNoOther()
        {
            var pagination = Paged(40);
            Assert.Equal(2, pagination.TotalPages);
            foreach (var (go, page, first) in new[] { (2, 2, 21), (1, 1, 1), (3, 1, 1), (0, 1, 1) })
            {
                pagination.GoNumber = go;
                pagination.GoPageCommand.Execute(null);
                Shows(pagination, page, first, 20);
            }
            pagination.LastPageCommand.Execute(null);
            pagination.NextCommand.Execute(null);
            Shows(pagination, 2, 21, 20);
        }
    }
}
