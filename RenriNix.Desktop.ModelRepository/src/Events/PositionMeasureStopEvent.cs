/*
 * Prism pub-sub event with a data-free EventArgs payload, set apart from PositionMeasureStartEvent
 * only by type.
 */
using Prism.Events;
using System;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class PositionMeasureStopEvent:PubSubEvent<EventArgs>
    {
    }
}
