using Microsoft.Xna.Framework.Content;

namespace DumaCommon
{
    // Um bool por pixel da imagem do tileset: true onde o pixel colide
    public class CollisionData
    {
        public bool[] collisionData;
    }

    public class CollisionDataReader : ContentTypeReader<CollisionData>
    {
        protected override CollisionData Read(ContentReader input, CollisionData existingInstance)
        {
            int count = input.ReadInt32();
            CollisionData data = existingInstance ?? new CollisionData();
            data.collisionData = new bool[count];
            for (int i = 0; i < count; i++)
                data.collisionData[i] = input.ReadBoolean();
            return data;
        }
    }
}
