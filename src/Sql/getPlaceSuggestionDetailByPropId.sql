-- A place picked by address or parcel number: its point, its sector, and a viewport of about 1 km around it.
SELECT id, 'address' AS placetype, sectorid AS sectorId, lat AS latitude, lng AS longitude,
       lat + 0.005 AS north, lng + 0.005 AS east, lat - 0.005 AS south, lng - 0.005 AS west
FROM place
WHERE id = @id
