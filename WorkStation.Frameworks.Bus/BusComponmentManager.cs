/*
 * Lazily resolves the message sender, reader and endpoint address translators from the service
 * locator and caches each one in a static field. When resolution fails, the error callback
 * substitutes a built-in default: DefaultSender, DefaultReader, or a list holding one
 * MsmqAddressTranslator. The translator list also falls back to that single translator when the
 * locator returns none. Sender and reader can be replaced through their setters, but the
 * translators cannot be replaced once resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorkStation.Frameworks.Core;
using CommonServiceLocator;
using WorkStation.Frameworks.Bus.Msmq;

namespace WorkStation.Frameworks.Bus
{
    public class BusComponmentManager
    {
        /// <summary>
        /// Null until the first read or assignment; assigning null makes the next read resolve from
        /// the locator again.
        /// </summary>
        private static ISender _SENDER;
        public static ISender MessageSender
        {
            get
            {
                // The locator is consulted only while the field is null, so later reads return the
                // cached instance.
                if (_SENDER == null)
                    _SENDER = MethodPipeline<ISender>.Wrap(() => ServiceLocator.Current.GetInstance<ISender>())
                                              .Error((args, res) =>
                                              {
                                                  // A failure resolving ISender yields the built-in
                                                  // sender instead of surfacing an exception to the
                                                  // caller.
                                                  res.Result = new DefaultSender();
                                              })
                                              .Execute()
                                              .Result;

                return _SENDER;
            }
            set
            {
                _SENDER = value;
            }
        }

        private static IReader _READER;
        public static IReader MessageReader
        {
            get
            {
                // Same pattern as the sender: resolved once, with DefaultReader used when
                // resolution fails.
                if (_READER == null)
                    _READER = MethodPipeline<IReader>.Wrap(() => ServiceLocator.Current.GetInstance<IReader>())
                                              .Error((args, res) =>
                                              {
                                                  res.Result = new DefaultReader();
                                              })
                                              .Execute()
                                              .Result;

                return _READER;
            }
            set
            {
                _READER = value;
            }
        }

        
        private static IEnumerable<IEndpointAddressTranslator> _TRANSLATORS;
        public static IEnumerable<IEndpointAddressTranslator> EndpointAddressTranslators
        {
            get
            {
                // The trailing ToList materializes the sequence, so enumerating the cached field
                // does not query the locator again.
                if (_TRANSLATORS == null)
                    _TRANSLATORS = MethodPipeline<IEnumerable<IEndpointAddressTranslator>>
                                                   .Wrap(() => ServiceLocator.Current.GetAllInstances<IEndpointAddressTranslator>())
                                                   .Error((args, res) =>
                                                   {
                                                       res.Result = new List<IEndpointAddressTranslator> 
                                                       {  
                                                           new MsmqAddressTranslator() 
                                                       };
                                                   })
                                                   .Final((args, res) => 
                                                   {
                                                       // Example: if the locator returns an empty sequence,
                                                       // Count() is 0 and the result becomes a one-element
                                                       // list holding MsmqAddressTranslator; a non-empty
                                                       // result passes through unchanged.
                                                       res.Result = res.Result.Count() == 0 ? new List<IEndpointAddressTranslator> { new MsmqAddressTranslator() } :
                                                                                                                                             res.Result;
                                                   })
                                                   .Execute()
                                                   .Result.ToList(); 
                                                  
                return _TRANSLATORS;
            }
        }
    }
}
