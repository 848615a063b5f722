SELECT zip, ST_AsText(ST_Multi(shape)) AS shape
FROM zip
WHERE ST_Contains(shape, ST_SetSRID(ST_MakePoint(@lng, @lat), 4326))
LIMIT 1
