/*
 * Picks the messages to show on a page and marks a message closed in the shared list. Closing sets
 * a flag on the stored message object, so later GetPageMessages calls with the same list leave
 * that message out.
 */
using Orders.Api.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Orders.Services.Settings
{
    public static class PageMessageHelper
    {
        public static List<MessageData> GetPageMessages(PageMessage pageMessage, List<PageMessageData> listMessages, string locationGuid)
        {
            if (listMessages == null || pageMessage == PageMessage.None)
            {
                return new List<MessageData>();
            }

            // The group with Id 1 is added for Menu, Cart, Discounts and Checkout, besides the
            // group matching the page's enum value.
            return listMessages.Where(x => (int)pageMessage == x.Id || (MustShowAllMessage(pageMessage) && x.Id == 1))
                        .SelectMany(x => x.Messages)
                        .Where(x =>
                            {
                                // A message passes only if it has Mobile type, has not expired by
                                // local time, has text and is not closed. It must also be global
                                // (an empty-guid location) or belong to the given location.
                                if (x.Type == "Mobile" && (!x.ExpirationDate.HasValue || x.ExpirationDate.Value > DateTime.Now))
                                {
                                    if (!string.IsNullOrEmpty(x.Text) && !x.Closed
                                     && (x.LocationGuid == Guid.Empty.ToString()
                                    || (!string.IsNullOrEmpty(locationGuid) && locationGuid == x.LocationGuid)))
                                    {
                                        return true;
                                    }
                                }

                                return false;
                            })

                        .OrderBy(x => x.Id).ToList();
        }

        public static void ClosePageMessage(MessageData message, List<PageMessageData> listMessages)
        {
            if (listMessages == null)
            {
                return;
            }

            // Matches by Id across all groups and closes the first match.
            var privateMessage = listMessages.SelectMany(x => x.Messages).FirstOrDefault(x => x.Id == message.Id);
            privateMessage.Closed = true;
        }

        private static bool MustShowAllMessage(PageMessage type)
        {

            switch (type)
            {
                case PageMessage.Menu:
                case PageMessage.Cart:
                case PageMessage.Discounts:
                case PageMessage.Checkout:
                    return true;
                default:
                    return false;
            }
        }
    }
}
