-- The place whose parcel holds the point (isParcelIntersect 1), else the nearest place within 500 m.
WITH point AS (SELECT ST_SetSRID(ST_MakePoint(@lng, @lat), 4326) AS geom)
SELECT p.id,
       CASE WHEN ST_Contains(p.parcelshape, point.geom) THEN '1' ELSE '0' END AS isParcelIntersect
FROM place p, point
WHERE ST_Contains(p.parcelshape, point.geom)
   OR ST_DWithin(ST_SetSRID(ST_MakePoint(p.lng, p.lat), 4326)::geography, point.geom::geography, 500)
ORDER BY ST_Contains(p.parcelshape, point.geom) DESC,
         ST_Distance(ST_SetSRID(ST_MakePoint(p.lng, p.lat), 4326)::geography, point.geom::geography)
LIMIT 1
