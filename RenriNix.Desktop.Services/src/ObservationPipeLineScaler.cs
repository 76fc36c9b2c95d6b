/*
 * Lays out observations along a pipe drawing split over fixed-height pages, setting each item's
 * page, its point on the pipe and the height where its text block starts. Scale feeds Data in
 * order to AddObservation, which grows ScaledData and reruns Arrange over every item added so far
 * until a pass ends without adding a page. Arrange maps Position to a height above the page
 * bottom, moves an item to later pages while that height is negative, and calls
 * MoveUpObservationTexts to lift texts that overlap the one before them or run past the page
 * bottom. Results are written onto the items themselves, so callers read them from their own list.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;
using System.Linq;

namespace RenriNix.Desktop.Services
{
    public class ObservationPipeLineScaler
    {
        private List<ObservationPipeLineData> Data { get; set; }

        /// <summary>
        /// Items added so far, in input order; Arrange and LastObservationTextEnd work by this list
        /// order, not by Position order.
        /// </summary>
        private List<ObservationPipeLineData> ScaledData { get; set; }

        private double PagePipeLineHeight { get; set; }

        /// <summary>
        /// Height of the whole pipe over all pages; a new page raises it and so stretches the
        /// mapping from Position to height.
        /// </summary>
        private double TotalPipeLineHeight => PagePipeLineHeight * TotalPageCount;

        private double FontSize { get; set; }

        /// <summary>
        /// Spread between the largest and smallest Position added so far; zero while there is one
        /// item or all positions are equal.
        /// </summary>
        private double DistanceDifference { get; set; }

        /// <summary>
        /// Page the current pass is placing items on; Arrange resets it to 1 and only moves it
        /// forward.
        /// </summary>
        private int CurrentPage { get; set; }

        /// <summary>
        /// Set by Arrange when it adds a page, so AddObservation runs another pass with the larger
        /// scale.
        /// </summary>
        private bool ReArrangeRequired { get; set; }

        private double BottomMargin => 50;

        /// <summary>
        /// Starts at 1 and only grows; the writer reads it after Scale to know how many pages to
        /// draw.
        /// </summary>
        public int TotalPageCount { get; private set; }


        public ObservationPipeLineScaler(List<ObservationPipeLineData> data, double pagePipeLineHeight, double fontSize)
        {
            ScaledData = new List<ObservationPipeLineData>();
            Data = data;
            CurrentPage = 1;
            PagePipeLineHeight = pagePipeLineHeight;
            FontSize = fontSize;
            TotalPageCount = 1;
        }

        public void Scale()
        {
            // Each added item triggers full passes over all items before it, so the work grows
            // faster than the item count.
            for (int i = 0; i < Data.Count; i++)
            {
                AddObservation(Data[i]);
            }
        }

        private void AddObservation(ObservationPipeLineData observation)
        {
            // Null entries are skipped and get no position.
            if (observation == null) return;

            ScaledData.Add(observation);

            // Example: positions 12, 3 and 40 give 40 - 3 = 37.
            DistanceDifference = ScaledData.OrderBy(s => s.Position)
                .LastOrDefault()
                .Position - ScaledData.OrderBy(s => s.Position)
                .FirstOrDefault().Position;

            // With one item or equal positions there is nothing to scale, so only the new item is
            // placed, at the page top.
            if (ScaledData.Count > 0 && DistanceDifference > 0)
            {
                do
                {
                    ReArrangeRequired = false;

                    // Each pass recomputes every item from page 1; a pass that adds a page leaves
                    // later items unfinished, so the loop repeats until a pass adds none.
                    Arrange();
                }
                while (ReArrangeRequired);
            }
            else
            {
                CalculateObservationPositions(observation);
            }
        }

        private void Arrange()
        {
            CurrentPage = 1;

            // Starts at the second item; the first keeps the page-top height and page 1 it got
            // when it was added alone.
            for (int i = 1; i < ScaledData.Count; i++)
            {
                var observation = ScaledData[i];

                CalculateObservationPositions(observation);

                // A negative height means the item lies beyond this page; each later page maps the
                // same Position one PagePipeLineHeight higher. Example: height 400, two pages,
                // spread 100, first Position 0: scale 800 / 100 = 8, so Position 75 gives 400 -
                // 600 = -200 on page 1 and 200 on page 2.
                while (observation.PipeLinePosition < 0)
                {
                    CurrentPage++;

                    if (CurrentPage > TotalPageCount)
                    {
                        TotalPageCount++;
                        ReArrangeRequired = true;
                        // Leaves only this while loop; the pass carries on with the remaining
                        // items and the rerun replaces their results.
                        break;
                    }
                    else
                    {
                        CalculateObservationPositions(observation);
                    }
                }

                // For the last item an overlap is cleared by lifting the item before it, and the
                // below-page checks are skipped.
                if (i == (ScaledData.Count - 1))
                {
                    if (LastObservationTextEnd(observation) < observation.TextPosition)
                    {
                        var distance = observation.TextPosition - LastObservationTextEnd(observation);
                        var index = ScaledData.IndexOf(observation);
                        var previousObservation = ScaledData[index - 1];

                        MoveUpObservationTexts(previousObservation, distance);
                    }

                    continue;
                }

                // Up to one FontSize of text below the page bottom is tolerated. Example:
                // TextPosition 30, Height 55, FontSize 10 gives 30 - 55 + 10 = -15, so the lift is
                // |30 - 55| - 10 = 15.
                if ((observation.TextPosition - observation.Height + FontSize) < 0) //if text falls below the end of page
                {
                    var distance = System.Math.Abs(observation.TextPosition - observation.Height) - FontSize;
                    MoveUpObservationTexts(observation, distance);
                }

                // A text top above the previous text's bottom on the same page means the two
                // overlap by the difference.
                if (LastObservationTextEnd(observation) < observation.TextPosition)
                {
                    var distance = observation.TextPosition - LastObservationTextEnd(observation);
                    MoveUpObservationTexts(observation, distance);
                }

                // If lifting left no room, the item moves to the next page, where its text is
                // reset to its pipe point; here the break ends the whole pass.
                if ((observation.TextPosition - observation.Height + FontSize) < 0) //found text falls below the end of page
                {
                    CurrentPage++;

                    if (CurrentPage > TotalPageCount)
                    {
                        TotalPageCount++;
                        ReArrangeRequired = true;
                        break;
                    }
                    else
                    {
                        CalculateObservationPositions(observation);
                    }
                }
            }
        }

        /// <summary>
        /// Returns PagePipeLineHeight when the item is first or the item before it in ScaledData is
        /// on another page, otherwise that item's TextPosition minus its Height.
        /// </summary>
        private double LastObservationTextEnd(ObservationPipeLineData currentItem)
        {
            var output = PagePipeLineHeight;
            var index = ScaledData.IndexOf(currentItem);

            if (index > 0)
            {
                var last = ScaledData[index - 1];
                if (currentItem.Page == last.Page)
                {
                    output = last.TextPosition - last.Height;
                }
            }

            return output;
        }

        /// <summary>
        /// The scale divides the height of all pages by DistanceDifference plus the first added
        /// item's Position. Example: height 400, one page, first Position 0, spread 100: Position
        /// 50 gives round(400 - 4 * 50) = 200. Items with Position 0 or less, or any item while the
        /// spread is zero, go to the page top; the text starts level with the pipe point.
        /// </summary>
        private void CalculateObservationPositions(ObservationPipeLineData observation)
        {
            if (DistanceDifference > 0 && observation.Position > 0)
            {
                var min = ScaledData.FirstOrDefault().Position;
                observation.PipeLinePosition = System.Math.Round((CurrentPage * PagePipeLineHeight) - ((TotalPipeLineHeight / (DistanceDifference + min)) * observation.Position));
                observation.TextPosition = observation.PipeLinePosition;
            }
            else
            {
                observation.PipeLinePosition = PagePipeLineHeight;
                observation.TextPosition = PagePipeLineHeight;
            }

            observation.Page = CurrentPage;
        }

        /// <summary>
        /// Lifts the text by moveUpDistance, pushing the previous item on CurrentPage up first when
        /// there is not enough room; the previous item is the last one with a smaller Id, so Id
        /// order decides it.
        /// </summary>
        private double MoveUpObservationTexts(ObservationPipeLineData observation, double moveUpDistance)
        {
            var output = moveUpDistance;
            var preObservation = ScaledData.Where(s => s.Id < observation.Id && s.Page == CurrentPage)
                    .ToList()
                    .LastOrDefault();

            var top = PagePipeLineHeight;
            var maxDistance = top - observation.TextPosition;

            if (preObservation != null)
            {
                top = (preObservation.TextPosition - preObservation.Height);

                // If the previous text already runs below the page bottom, or its bottom is below
                // this text's top, that amount is added so the lift also clears it.
                if (top < 0)
                {
                    moveUpDistance += System.Math.Abs(top);
                }
                else if ((top - observation.TextPosition) < 0)
                {
                    moveUpDistance += observation.TextPosition - top;
                }

                // Room between this text's top and the previous text's bottom, never negative.
                // Example: previous at 300 with Height 50 ends at 250; this text at 200 has room
                // 50, so a lift of 30 sets it to 230 and returns 0.
                maxDistance = System.Math.Max(top - observation.TextPosition, 0);

                if (maxDistance >= moveUpDistance)
                {
                    observation.TextPosition += moveUpDistance;
                    output = 0;
                }
                else
                {
                    // Not enough room: the previous text is lifted by the shortfall, recursively
                    // up the page, and the room is measured again.
                    MoveUpObservationTexts(preObservation, moveUpDistance - maxDistance);

                    top = preObservation.TextPosition - preObservation.Height;
                    maxDistance = top - observation.TextPosition;

                    if (maxDistance >= moveUpDistance)
                    {
                        observation.TextPosition += moveUpDistance;
                        output = 0;
                    }
                    else
                    {
                        // Still short: the text is placed right under the previous one and the
                        // return is the distance actually moved.
                        var previousTop = preObservation.TextPosition - preObservation.Height;
                        output = previousTop - observation.TextPosition;
                        observation.TextPosition = previousTop;
                    }
                }
            }
            else
            {
                // First on the page: the text rises at most to the page top, and the return is the
                // part of the lift that did not fit.
                maxDistance = PagePipeLineHeight - observation.TextPosition;

                if (maxDistance > 0)
                {
                    observation.TextPosition = observation.TextPosition + System.Math.Min(moveUpDistance, maxDistance);
                    output = moveUpDistance - System.Math.Min(moveUpDistance, maxDistance);
                }
            }

            return output;
        }
    }
}
