/*
 * Controls a level character. It snaps to the ground at start, can face the player's bus while
 * waiting, plays random voice lines chosen by gender and walks through a list of points.
 * WalkToTarget picks the starting point and turns walking on. Update then turns toward the current
 * point, moves forward and advances when close; after the last point the character keeps walking
 * straight ahead.
 */
using UnityEngine;

public class DancePeople : MonoBehaviour {
   
    public string[] danceArray;

    public Transform[] walkPoints;//移动到的目标数组

    public int nowPoint;//当前进行的数组
    public bool walkToTarget;//走向目标
    public float groundDetectOffset;//下沉自身y位置多少来校正
    public LayerMask groundLayer;//地面的层级

    void Start()
    {
        transform.position=GetGroundPosition(transform.position);

        // An AudioSource is added when the object has none, so the voice methods have one to play
        // on.
        audiosource = GetComponent<AudioSource>();
        if (!audiosource)
        {
            audiosource = gameObject.AddComponent<AudioSource>();
        }
    }

    public bool isBoy;

    public AudioClip[] bayAudio_boy;
    public AudioClip[] bayAudio_girl;
    public AudioClip[] helloAudio_boy;
    public AudioClip[] helloAudio_girl;
    public AudioClip[] TaxiAudio_boy;
    public AudioClip[] TaxiAudio_girl;

    public AudioSource audiosource;
    public bool isWait;

    public void PlayTaxiAudio()
    {
        // Each clip array used must be non-empty. Integer Random.Range excludes the upper bound,
        // so every picked index is within the array.
        if (isBoy)
        {
            audiosource.PlayOneShot(TaxiAudio_boy[Random.Range(0, TaxiAudio_boy.Length)]);
        }
        else
        {
            audiosource.PlayOneShot(TaxiAudio_girl[Random.Range(0, TaxiAudio_girl.Length)]);
        }
    }

    public void PlayBayAudio()
    {
        if (isBoy)
        {
            audiosource.PlayOneShot(bayAudio_boy[Random.Range(0, bayAudio_boy.Length)]);
        }
        else
        {
            audiosource.PlayOneShot(bayAudio_girl[Random.Range(0, bayAudio_girl.Length)]);
        }
    }

    public void PlayHelloAudio()
    {
        if (isBoy)
        {
            audiosource.PlayOneShot(helloAudio_boy[Random.Range(0, helloAudio_boy.Length)]);
        }
        else
        {
            audiosource.PlayOneShot(helloAudio_girl[Random.Range(0, helloAudio_girl.Length)]);
        }
    }


    /// <summary>
    /// 走路到目标点
    /// </summary>
    public void WalkToTarget(Transform[] points)
    {
        walkPoints = points;
        walkToTarget = true;
        GetComponent<Animator>().CrossFade("IdleWalk", 0.1f);

        // A position on the positive local x side of the last point starts the walk at the
        // second-to-last point. Otherwise the character jumps to the first point's x and z and
        // drops onto whatever a downward ray hits.
        if(walkPoints[walkPoints.Length-1].InverseTransformPoint(transform.position).x>0)
        {
            nowPoint = walkPoints.Length - 2;
        }
        else
        {
            transform.position = new Vector3(walkPoints[0].position.x, transform.position.y, walkPoints[0].position.z);
            RaycastHit hit;
            if (Physics.Raycast(transform.position, -transform.up, out hit))
            {
                transform.position = hit.point;
            }
        }

    }

    public Vector3 GetGroundPosition(Vector3 sourcePosition)
    {
        return SetGroundPosition.GetGroundPosition(sourcePosition, groundDetectOffset, groundLayer.value);
    }


    void SetSpeed()
    {
        GetComponent<Animator>().speed = 1;
    }

    void Update()
    {
        if(isWait)
        {
            // Needs the rule singleton and its user car to exist.
            transform.LookAt(CarParkGameRule.single.userCar.transform);
        }

        if (walkToTarget)
        {
            // Past the last point the character keeps walking forward at 1 unit per second without
            // turning.
            if (nowPoint == walkPoints.Length)
            {
                transform.Translate(0, 0, 1 * Time.deltaTime);
                return;
            }
            // Forward is pointed at the target only to read its yaw. The old rotation is then
            // restored and turned toward that yaw by at most 300 degrees per second.
            var from = transform.rotation;
            transform.forward = walkPoints[nowPoint].position - transform.position;//设置面朝目标点
            Vector3 eulerTo = new Vector3(0, transform.eulerAngles.y, 0f);//仅旋转Y轴的
            transform.rotation = from;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(eulerTo), 300 * Time.deltaTime);//旋转旋转朝向目标点

            transform.Translate(0, 0, 1 * Time.deltaTime);

            if(nowPoint == walkPoints.Length-1)
            {
                // On the final point the character also drifts sideways at 0.5 units per second.
                transform.Translate(0.5f* Time.deltaTime, 0, 0 );
            }


            // Distance is measured on the ground plane only, so height differences don't stop a
            // point from being reached within 0.3 units.
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(walkPoints[nowPoint].position.x, walkPoints[nowPoint].position.z)) < 0.3f)
            {
                nowPoint++;
            }
        }
    }
}
