using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class SavedDataTests
    {
        /// <summary>
        /// Writes each ControllerProfileInfo with an entry that this version has no property for,
        /// ahead of its own entries, as a file from another version would hold it.
        /// </summary>
        private class UnknownEntrySurrogate : ISerializationSurrogate
        {
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                info.AddValue("RemovedProperty", 7);
                ((ISerializable)obj).GetObjectData(info, context);
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                throw new NotSupportedException();
            }
        }

        private static T WriteAndRead<T>(T value, bool withUnknownEntry)
        {
            var writer = new BinaryFormatter();
            if (withUnknownEntry)
            {
                var selector = new SurrogateSelector();
                selector.AddSurrogate(typeof(ControllerProfileInfo), new StreamingContext(StreamingContextStates.All), new UnknownEntrySurrogate());
                writer.SurrogateSelector = selector;
            }
            using (var stream = new MemoryStream())
            {
                writer.Serialize(stream, value);
                stream.Position = 0;
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        [Fact]
        public void ControllerProfileInfoReadsBackPastAnUnknownEntry()
        {
            var collection = new ControllerProfileInfoCollection { ControllerFamily = ControllerFamily.Gamepad };
            collection.ControllerProfileInfos[3].ControllerType = ControllerTypeEnum.XboxElite2;
            collection.ControllerProfileInfos[3].Id = 42;
            collection.ControllerProfileInfos[3].TouchpadPresent = true;
            collection.UpdateControllerTypeEnumItemsCount();
            var container = new ControllerProfileInfoCollectionContainer { ControllerProfileInfoCollections = new[] { collection } };

            var read = WriteAndRead(container, true).ControllerProfileInfoCollections[0];

            Assert.Equal(ControllerFamily.Gamepad, read.ControllerFamily);
            Assert.Equal(ControllerTypeEnum.XboxElite2, read.ControllerProfileInfos[3].ControllerType);
            Assert.Equal(42ul, read.ControllerProfileInfos[3].Id);
            Assert.True(read.ControllerProfileInfos[3].TouchpadPresent);
            Assert.False(read.ControllerProfileInfos[3].IsChanged);
            Assert.False(read.ShouldRefreshControllerProfileInfos());
        }

        [Fact]
        public void ProfileInfoCollectionSavedWithFewerSlotsIsPaddedOnLoad()
        {
            var collection = new ControllerProfileInfoCollection();
            collection.ControllerProfileInfos = new[] { new ControllerProfileInfo() };

            var read = WriteAndRead(collection, false);

            Assert.Equal(15, read.ControllerProfileInfos.Length);
            Assert.All(read.ControllerProfileInfos, info => Assert.NotNull(info));
            Assert.True(read.ShouldRefreshControllerProfileInfos());
        }
    }
}
