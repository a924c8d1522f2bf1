/*
 * Loads a scene asynchronously, caches the navigation mesh triangulation when loading completes,
 * then calls the caller's callback with the scene name. The random-position methods sample points
 * on that cached mesh, so they depend on a load having completed first.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

namespace Game.Scene
{
    public class SceneMgr
    {
        protected Action<string> m_endFunc;
        protected string m_cueSceneName;
        protected UnityEngine.AsyncOperation m_loadOp;

        private NavMeshTriangulation _navMeshData;
        private Vector3 _tmpV3;

        public SceneMgr()
        {

        }

        public void Init()
        {
        }

        /// <summary>
        /// Only one load is tracked; a second call replaces the name and callback before the first
        /// one completes.
        /// </summary>
        public virtual void AsyncLoadScene(string sceneName, Action<string> endFunc)
        {
            m_cueSceneName = sceneName;
            m_endFunc = endFunc;

            m_loadOp = SceneManager.LoadSceneAsync(sceneName);
            m_loadOp.completed += SceneLoaded;
        }

        void SceneLoaded(UnityEngine.AsyncOperation obj)
        {
            m_loadOp = null;
            // Taken once per load; the random-position methods read this copy.
            _navMeshData = NavMesh.CalculateTriangulation();
            if (m_endFunc != null)
            {
                m_endFunc(m_cueSceneName);
            }
        }

        public Vector3 GetNavMeshRandomPos()
        {
            // Picks a triangle; for example, 12 indices give 4 triangles, so start is 0, 3, 6 or
            // 9. The point is blended along one edge and then toward the third vertex.
            var start = UnityEngine.Random.Range(0, _navMeshData.indices.Length / 3) * 3;
            return Vector3.Lerp(
                Vector3.Lerp(_navMeshData.vertices[_navMeshData.indices[start + 0]],
                    _navMeshData.vertices[_navMeshData.indices[start + 1]], UnityEngine.Random.value),
                _navMeshData.vertices[_navMeshData.indices[start + 2]], UnityEngine.Random.value);
        }

        public Vector3 GetNavMeshRandomPosOnRange(float x, float z, float distance,float min = 0f,float max = 0f)
        {
            // Thirty tries, each shrinking the radius by one thirtieth; for example, distance 30
            // tries radii 29, 28 and so on down to 0.
            var step = distance / 30;
            for (int i = 0; i < 30; i++)
            {
                float random;
                // With min or max set, the angle comes from that range in radians; otherwise it
                // comes from a full circle, 0 to 2π.
                if (0 != min || 0 != max)
                {
                    random = UnityEngine.Random.Range(min, max);
                }
                else
                {
                    random = Mathf.PI * UnityEngine.Random.Range(0f, 2f);
                }

                distance -= step;
                _tmpV3.Set(x + distance * Mathf.Sin(random), 0, z + distance * Mathf.Cos(random));
                // Accepts the nearest navigation point within 1 unit of the sample.
                if (NavMesh.SamplePosition(_tmpV3,out NavMeshHit hit,1,NavMesh.AllAreas))
                {
                    return hit.position;
                }
            }
            // Falls back to any point on the whole mesh.
            GI.Log("寻找范围内随机导航点失败,全局寻找...");
            return GetNavMeshRandomPos();
        }

        public Vector3 GetNavMeshRandomPos(float x,float z)
        {
            for (int i = 0; i < 30; i++)
            {
                var random = Mathf.PI * UnityEngine.Random.Range(0f, 2f);
                // Samples on a circle of radius 1 around (x, z) at height 0.
                _tmpV3.Set(x + Mathf.Sin(random), 0, z + Mathf.Cos(random));
                if (NavMesh.SamplePosition(_tmpV3, out NavMeshHit hit, 1, NavMesh.AllAreas))
                {
                    return hit.position;
                }
            }
            GI.Log("寻找范围内随机导航点失败,全局寻找...");
            return GetNavMeshRandomPos();
        }
    }
}
