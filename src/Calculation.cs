using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 계산 정적 클래스.
/// </summary>
public static class Calculation {
    /// <summary>
    /// 각을 구함.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to) {
        return RadiansToAngle(AngleInRadians(from, to));
    }
    
    /// <summary>
    /// 라디안 각을 구함. Float.
    /// </summary>
    public static float AngleInRadians(Vector3 from, Vector3 to) {
        Vector3 tmp = to - from;
        // Atan of x/y measures the angle from the +Y axis. The result only covers -90 to 90
        // degrees, so opposite directions give the same value.
        return Mathf.Atan(tmp.x / tmp.y);
    }

    /// <summary>
    /// 각 숫자를 라디안 값으로 변경.
    /// </summary>
    public static float AngleToRadians(float angle) {
        return angle * Mathf.PI / 180;
    }
    
    /// <summary>
    /// 값의 범위 리밋. min보다 작으면 min, max보다 크면 max.
    /// </summary>
    public static float Clamp(float value, float min, float max) {
        return (value < min) ? min : (value > max) ? max : value;
    }

    /// <summary>
    /// 0~360 사이의 각도로 맵핑하기.
    /// </summary>
    public static float ConvertToPositiveAngle(float angle) {
        // C# % keeps the sign of the dividend. For example, -30 % 360 = -30, which then becomes
        // 330.
        float returnAngle = angle % 360f;
        
        return (returnAngle < 0) ? (returnAngle + 360f) : returnAngle;
    }

    public static float ConvertToPositiveAngle(float angle, float totalAngle) {
        float returnAngle = angle % totalAngle;
        
        return (returnAngle < 0) ? (returnAngle + totalAngle) : returnAngle;
    }

    /// <summary>
    /// Directions the chase.
    /// </summary>
    /// <returns>1 for right rotation, -1 for left rotation.</returns>
    /// <param name="self">Self.</param>
    /// <param name="target">Target.</param>
    public static int DirectionChase(float self, float target) {
        self = ConvertToPositiveAngle(self);
        target = ConvertToPositiveAngle(target);

        // The half-turn clockwise from self. If it passes 360, the range wraps around through 0.
        float targetRotation = self + 180f;
            
        if (targetRotation > 360f) {
            float targetRotation360 = targetRotation - 360f;
                
            if ((target > targetRotation360) && (target < self)) {
                return -1;
            } else {
                return 1;
            }
        } else {
            if ((target > self) && (target < targetRotation)) {
                return 1;
            } else {
                return -1;
            }
        }
    }
    
    /// <summary>
    /// Gets the point from circle.
    /// </summary>
    /// <returns>The point from circle.</returns>
    /// <param name="center">Center.</param>
    /// <param name="radius">Radius.</param>
    public static Vector3 GetPointFromCircle(Vector3 center, float radius) {
        // r is chosen uniformly, so points cluster toward the center.
        float r = Random.Range(0, radius);
        float a = Random.Range(0, 360f);

        return new Vector3(r*Mathf.Cos(a), r*Mathf.Sin(a)) + center;
    }
    
	/// <summary>
	/// 키와 확률값이 담긴 set에서 확률에 해당하는 key값을 꺼내옴.
	/// </summary>
	public static int GetRandomIdInSet(Dictionary<int, float> source) {
		float sum = 0;
		
		foreach (var set in source) {
			sum += set.Value;
		}
		
		// Roulette selection over the weights. An empty source or all-zero weights leads to the
		// fallback of 0, which can be mistaken for a real key.
		float random = Random.Range(0, sum);
		
		float stack = 0;
		
		foreach (var set in source) {
			stack += set.Value;
			
			// Weights are summed in enumeration order. For example, with {5:1, 7:3}, a roll of 2.5
			// returns 7.
			if (random <= stack) {
				return set.Key;
			}
		}

		return 0;
	}
	
	/// <summary>
	/// 오브젝트와 확률 List에서 확률에 해당하는 오브젝트를 꺼내옴.
	/// </summary>
	public static T GetRandomObjectInSet<T>(List<T> source, List<float> probabilities) {
		float sum = 0;
		
		for (int i = 0; i < source.Count; i++) {
			sum += probabilities[i];
		}
		
		float random = Random.Range(0, sum);
		
		// A roll of exactly 0 returns default(T) instead of the first item. probabilities must
		// hold at least source.Count entries.
		if (random != 0) {
			float stack = 0;
			
			for (int i = 0; i < source.Count; i++) {
				stack += probabilities[i];
				
				if (random <= stack) {
					return source[i];
				}
			}
		}

		return default(T);
	}
	
	/// <summary>
	/// 현재 화면의 비율에 따라 숫자성분 계산.
	/// </summary>
	public static float LerpByScreenRatio(float from, float to) {
		float value = (float)Screen.height / (float)Screen.width;

		// 비율의 최소값을 기준으로 보간
		float t = ((value) - 1.333333f) / 0.4444444f;

		return Mathf.Lerp(from, to, t);
	}
	
    /// <summary>
    /// 라디안 값을 각 숫자로 변경.
    /// </summary>
    public static float RadiansToAngle(float radian) {
        return radian * 180f / Mathf.PI;
    }

    /// <summary>
    /// 2D 포인트 회전 계산.
    /// </summary>
    public static Vector2 Rotation2D(Vector2 point, float angle) {
        float radians = AngleToRadians(angle);
            
        return new Vector2(
            (point.x * Mathf.Cos(radians) - point.y * Mathf.Sin(radians)),
            (point.x * Mathf.Sin(radians) + point.y * Mathf.Cos(radians))
        );
    }
    
    public static Vector3 Rotation2D(Vector3 point, float angle) {
        Vector2 vec2 = new Vector2(point.x, point.y);
        
        vec2 = Rotation2D(vec2, angle);
        
        return new Vector3(vec2.x, vec2.y, point.z);
    }

    /// <summary>
    /// 기울기 dp 처리.
    /// </summary>
    public static float Slope(Vector2 a, Vector2 b) {
        float x = (b.x - a.x);
        // A vertical segment uses a 0.001 run, which gives a large but finite slope.
        return (b.y - a.y) / (x != 0 ? x : 0.001f);
    }
}
